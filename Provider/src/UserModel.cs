using System.Net;
using SQLite;

namespace Provider
{
    /// <summary>
    /// A stored user (the AppUser columns) with what the session adds: the display name and the
    /// cookies of the web pages.
    /// </summary>
    public class UserModel : AppUser
    {
        public string DisplayName => string.Format("{0} {1}", FirstName ?? string.Empty, LastName ?? string.Empty);

        [Ignore]
        public CookieContainer CookieContainer { get; } = new CookieContainer();

        /// <summary>The row to store in the AppUser table.</summary>
        public AppUser AppUser => new AppUser
        {
            Id = Id, Username = Username, RoleId = RoleId, Email = Email, FirstName = FirstName,
            LastName = LastName, Image = Image, PinCode = PinCode, ContactId = ContactId, Mobile = Mobile,
            AccessToken = AccessToken, RefreshToken = RefreshToken, TokenType = TokenType,
            ExpiresIn = ExpiresIn, TokenExpire = TokenExpire, TokenIssued = TokenIssued
        };
    }

    /// <summary>
    /// The token fields of a sign-in, for the user UserId.
    /// </summary>
    public class TokenModel
    {
        public int UserId { get; set; }
        public string AccessToken { get; set; }
        public string TokenType { get; set; }
        public string ExpiresIn { get; set; }
        public string RefreshToken { get; set; }
        public string TokenExpire { get; set; }
        public string TokenIssued { get; set; }

        /// <summary>A new user holding only this token.</summary>
        public UserModel GetUserToken()
        {
            var user = new UserModel { Id = UserId };
            UpdateToken(user);
            return user;
        }

        /// <summary>Writes this token into the user.</summary>
        public void UpdateToken(UserModel user)
        {
            user.AccessToken = AccessToken;
            user.TokenType = TokenType;
            user.ExpiresIn = ExpiresIn;
            user.RefreshToken = RefreshToken;
            user.TokenExpire = TokenExpire;
            user.TokenIssued = TokenIssued;
        }
    }
}
