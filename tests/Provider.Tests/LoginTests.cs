using Xunit;

namespace Provider.Tests
{
    public class LoginTests
    {
        [Fact]
        public void P1_LogInChooseSiteInitialiseAndReachHome()
        {
            var app = TestApp.AtHome();
            Assert.Equal("manager", App.CurrentUser.Username);
            Assert.True(DataDownload.Instance.IsSiteInitialized(1));
        }
    }
}
