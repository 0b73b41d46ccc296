/*
 * Holds a user's data as received and turns it into local objects: one Permission per permission
 * name, and a UserModel that merges the user fields with those of a TokenModel.
 */
using System.Collections.Generic;

namespace Provider
{
    public class UserDTO
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public int RoleId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PinCode { get; set; }
        public int ContactId { get; set; }
        public string Mobile { get; set; }
        public string Image { get; set; }
        public IList<AccessSiteDTO> AccesssSites { get; set; }
        public IList<string> Permissions { get; set; }

        public IList<Permission> GetPermission() {
            var list = new List<Permission>();
            // One Permission per string in list order, each tagged with this user's Id; duplicate
            // names stay as separate entries, and an empty list gives an empty result.
            foreach (var item in Permissions) {
                var p = new Permission();
                p.Name = item;
                p.UserId = Id;
                list.Add(p);
            }
            return list;
        }

        public UserModel GetUserModel(TokenModel token) {
            // User fields come from this DTO and token fields from the given token, while
            // AccesssSites and Permissions are not carried into the UserModel.
            return new UserModel
            {
                AccessToken = token.AccessToken,
                ContactId = ContactId,
                Email = Email,
                ExpiresIn = token.ExpiresIn,
                FirstName = FirstName,
                Id = Id,
                Image = Image,
                LastName = LastName,
                Mobile = Mobile,
                PinCode = PinCode,
                RefreshToken = token.RefreshToken,
                RoleId = RoleId,
                TokenExpire = token.TokenExpire,
                TokenIssued = token.TokenIssued,
                TokenType = token.TokenType,
                Username = Username
            };
        }
    }
}
