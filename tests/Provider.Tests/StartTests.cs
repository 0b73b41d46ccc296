using Xunit;

namespace Provider.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsLoginAndItsOwnMessage()
        {
            var app = new TestApp();
            Assert.IsType<LoginPage>(app.Top);
            app.Tap("(Log In)");
            Assert.Contains(AppResources.errorUserAndPassEmpty, app.Screen);
        }
    }
}
