/*
 * Handles sign-in, sign-out and refreshing of the app user. RefreshUser is the main path: it
 * stores the token's user, downloads the full user from the server, saves permissions and access
 * sites, sets App.CurrentUser and the related globals, and fetches the profile image when it is
 * not yet stored. A static SemaphoreSlim allows only one refresh at a time to run that update
 * section. The permission checks read the permissions stored for a user.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;

namespace Provider
{
    public class UserBLL : BaseBLL
    {
        /// <summary>
        /// Shared by all instances with a count of one, so RefreshUser calls from different
        /// instances run their update sections one after another.
        /// </summary>
        public static SemaphoreSlim user_mutex = new SemaphoreSlim(1);
        public UserBLL() { }

        public async Task<bool> WebSignIn()
        {
            var actionUrl = Constants.PathHeartBeat;
            var heartBeatResult = await new HttpRequestClient().GetRequest<string>(actionUrl);

            // The heartbeat request must succeed before sign-in is tried; if it fails, false is
            // returned and WebSignIn is never called.
            if (!heartBeatResult.IsSuccess) return false;

            return await new HttpRequestClient().WebSignIn();
        }

        public async Task<bool> Login(string username, string password)
        {
            return await new HttpRequestClient().Login(username, password);
        }

        public async Task<bool> LogOutUser()
        {
            var bll = new UserBLL();
            // Requires App.CurrentUser to be set. The stored user row is removed before the global
            // is cleared.
            bll.RemoveUser(App.CurrentUser.Id);
            App.CurrentUser = null;
            return true;
        }

        public async Task<bool> LogOutSite()
        {
            await LogOutUser();
            // Signing out of the site also clears the stored current site id and name, after the
            // user is signed out.
            Settings.CurrentSiteId = 0;
            Settings.CurrentSiteName = string.Empty;
            return true;
        }

        public async Task<UserDTO> DownloadUser(UserModel user)
        {
            var actionUrl = Constants.PathGetUser;

            var response = await new HttpRequestClient(user).GetRequest<UserDTO>(actionUrl);
            var userDTO = response.Data;
            // On failure the error is shown and null is returned, which RefreshUser treats as a
            // rejected user.
            if (response.IsSuccess) return userDTO;

            ToastUtil.ShowError(response.ErrorMessage);
            return null;

        }

        public async Task<bool> RemoteUpdatePinCode(string pinCode)
        {
            var actionUrl = Constants.PathUpdatePinCode;
            var response = await new HttpRequestClient().PostJsonRequest<string>(actionUrl, pinCode);
            return response.IsSuccess;
        }

        UserModel SaveOrReplaceToken(TokenModel token)
        {
            UserDAL dal = new UserDAL();
            // An existing stored user has the new token copied into it; otherwise a user is built
            // from the token. In both cases the AppUser row is saved.
            UserModel user = dal.Get(token.UserId);
            if (user == null)
                user = token.GetUserToken();
            else
                token.UpdateToken(user);
            dal.SaveOrUpdate(user.AppUser);
            return user;
        }

        public async Task<bool> RefreshUser(TokenModel token, bool fromLogin = false)
        {
            // A missing token or a user id of 0 clears the current user and returns false without
            // any network call.
            if (token == null || token.UserId == 0)
            {
                App.CurrentUser = null;
                return false;
            }

            UserModel savedUser = SaveOrReplaceToken(token);
            UserDTO userDTO = await DownloadUser(savedUser);
            // Role 9 is rejected the same way as a failed download, and the current user is
            // cleared; a refused user is not kept on the device.
            if (userDTO == null || userDTO.RoleId == 9)
            {
                if (userDTO != null) RemoveUser(savedUser.Id);
                App.CurrentUser = null;
                return false;
            }

            try
            {
                // Every step after the wait runs inside try, so the finally block releases the
                // semaphore even when a save throws and false is returned.
                await user_mutex.WaitAsync();

                var dal = new UserDAL();
                dal.SaveUserPermissionAndSites(userDTO.Id, userDTO.GetPermission(),
                    userDTO.AccesssSites.Select(x => x.GetAccessSite()).ToList());

                // Because && binds tighter than ||, the globals are replaced when no user is
                // current, when the refreshed user is the current one, or on login. A refresh of a
                // different user leaves them as they are.
                if (App.CurrentUser == null || App.CurrentUser != null && App.CurrentUser.Id == userDTO.Id || fromLogin)
                {
                    App.CurrentUser = userDTO.GetUserModel(token);
                    App.CurrentAccessSites = new SiteBLL().GetByUser(userDTO.Id).Select(x => new AccessSiteDTO(x)).ToList();
                    App.CurrentPermissions = new PermissionDAL(App.DB).GetPermissions(userDTO.Id).Select(x => x.Name).ToList();
                }

                // The AppUser row is saved again from the downloaded data, replacing the row
                // written from the token earlier.
                var user = userDTO.GetUserModel(token);
                App.DB.SaveOrUpdate(user.AppUser);

                if (!string.IsNullOrEmpty(user.Image))
                {
                    try
                    {
                        var storage = MediaStorage.GetInstance(MediaStorage.Type.ContactProfile);
                        // The image is downloaded only when it is not already stored, and only an
                        // OK response is saved. Image errors are logged and do not make the
                        // refresh fail.
                        if (!storage.IsFileExist(user.Image))
                        {
                            var imageURL = string.Format(Constants.MediaRoot, user.Image);
                            var response = await HttpUtil.GetRemoteFile(imageURL);
                            if (response.StatusCode == System.Net.HttpStatusCode.OK)
                            {
                                await storage.SaveFile(response.Data, user.Image);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Error, "UserBLL", "RefreshUser", ex.Message, ex.StackTrace);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
            finally
            {
                user_mutex.Release();
            }
        }

        public IList<UserModel> Get()
        {
            var dal = new UserDAL();
            return dal.Get();
        }

        public bool HasAnyUser()
        {
            var dal = new UserDAL();
            return dal.AnyUser();
        }

        public bool IsAddPickupAllowed(int userId)
        {
            var dal = new PermissionDAL(App.DB);
            // Names are compared without regard to case. Either the child management or the parent
            // management permission allows adding a pickup.
            var hasPermission = dal.GetPermissions(userId).Where(x => x.Name.ToLower().Equals(Constants.PermissionChildManagement.ToLower())
               || x.Name.ToLower().Equals(Constants.PermissionParentManagement.ToLower())).Count() > 0 ? true : false;

            if (hasPermission) return true;
            else return false;
        }

        public IList<Permission> GetPermissions(int userId)
        {
            var dal = new PermissionDAL(App.DB);
            var permissions = dal.GetPermissions(userId);

            // Three entries with localized names are appended to the stored permissions, so the
            // returned list has at least three items.
            var data = new Permission { UserId = userId, Name = AppResources.labelData };
            var setting = new Permission { UserId = userId, Name = AppResources.labelSetting };
            var sms = new Permission { UserId = userId, Name = AppResources.labelSmsEmergency };

            permissions.Add(data);
            permissions.Add(setting);
            permissions.Add(sms);

            return permissions;
        }

        public int RemoveUser(int? userId)
        {
            var dal = new UserDAL();
            return dal.Remove(userId);
        }
    }
}
