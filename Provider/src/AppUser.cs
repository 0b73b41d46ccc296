/*
 * Holds the signed-in user's profile, PIN and OAuth-style token fields as one SQLite row, keyed by
 * the user's Id.
 */
using System;

namespace Provider
{
    public class AppUser
    {
        /// <summary>
        /// Id is not auto-incremented, so the caller supplies it, and BaseDAL.SaveOrUpdate replaces
        /// any row that has the same Id.
        /// </summary>
        [SQLite.PrimaryKey]
        public int Id { get; set; }        
        public string Username { get; set; }        
        public int RoleId { get; set; }        
        public String Email { get; set; }        
        public String FirstName { get; set; }        
        public String LastName { get; set; }        
        public string Image { get; set; }        
        public string PinCode { get; set; }        
        public int ContactId { get; set; }        
        public string Mobile { get; set; }
        public string AccessToken { get; set; }
        public String RefreshToken { get; set; }
        public String TokenType { get; set; }
        /// <summary>
        /// ExpiresIn, TokenExpire and TokenIssued are stored as strings; nothing here parses them.
        /// </summary>
        public String ExpiresIn { get; set; }
        public String TokenExpire { get; set; }
        public String TokenIssued { get; set; }
    }    
}
