/*
 * A new TestApp opens on the login page, and Log In with both fields empty shows the
 * empty-credentials message.
 */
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
            app.Shows(AppResources.errorUserAndPassEmpty);
        }
    }
}
