using Xunit;

namespace Provider.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsLoginAndItsOwnMessage()
        {
            var app = new TestApp();
            app.Expect<LoginPage>();
            app.Tap("(Log In)");
            Assert.Contains(AppResources.errorUserAndPassEmpty, app.Screen);
        }
    }
}
