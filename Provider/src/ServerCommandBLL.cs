/*
 * Keeps commands sent by the server in local storage through ServerCommandDAL and acts on them
 * later. ProcessNew stores upgrade, fetch-database and force-delete commands and ignores any other
 * code. IsLatestVersion compares the stored upgrade version with the device version.
 * ExecuteFetchDB posts the named data to the server and deletes each command once its post
 * succeeds. ExecuteForceDeletion clears local data and returns to the login page. A stored command
 * stays until one of these handlers deletes it.
 */
using System.Collections.Generic;
using System.Linq;
using Plugin.DeviceInfo;
using System.Net.Http;
using Newtonsoft.Json;

namespace Provider
{
    public class ServerCommandBLL
    {
        private ServerCommandDAL commandDAL;

        public ServerCommandBLL()
        {
            commandDAL = new ServerCommandDAL();
        }

        private IList<ServerCommand> GetAll()
        {
            return commandDAL.Get();
        }

        public void ProcessNew(IList<ServerCommand> commands)
        {
            // Stored commands are read once before the loop and are not read again while the new
            // commands are saved.
            var storedCommands = GetAll();

            foreach (var command in commands)
            {
                if (command.Code.Equals(Constants.CodeUpgrade))
                {
                    SaveUpgrade(storedCommands, command);
                }
                else if (command.Code.Equals(Constants.CodeFetchDB) || command.Code.Equals(Constants.CodeForceDelete))
                {
                    Save(command);
                }
            }
        }

        public bool IsLatestVersion()
        {
            var localVersion = CrossDeviceInfo.Current.Version;
            var command = GetAll().Where(x => x.Code.Equals(Constants.CodeUpgrade)).FirstOrDefault();
            // With no stored upgrade command the app counts as current. Otherwise the device
            // version must equal the stored Command text exactly, so "2.1.0" matches only "2.1.0".
            if (command == null) return true;
            if (!localVersion.Equals(command.Command)) return false;
            return true;
        }

        private void SaveUpgrade(IList<ServerCommand> storedCommands, ServerCommand command)
        {
            // Keeps at most one upgrade row: the stored row is deleted and saved again with the
            // new id and version.
            var storedCommand = storedCommands.Where(x => x.Code.Equals(command.Code)).FirstOrDefault();
            if (storedCommand != null)
            {
                // The row must be deleted by its old Id before that Id is overwritten, because
                // afterwards the old row can no longer be addressed.
                commandDAL.Delete(storedCommand.Id.Value);
                storedCommand.Id = command.Id;
                storedCommand.Command = command.Command;
                commandDAL.SaveOrUpdate(storedCommand);
            }
            else commandDAL.SaveOrUpdate(command);
        }

        /// <summary>
        /// Because this method is async void, callers cannot await it or catch its exceptions; the
        /// commands are posted one after another.
        /// </summary>
        public async void ExecuteFetchDB()
        {
            var commands = GetAll().Where(x => x.Code.Equals(Constants.CodeFetchDB)).ToList();
            var deviceId = CrossDeviceInfo.Current.Id;

            foreach (var command in commands)
            {
                // The command text names the entity whose rows are read. A null result skips the
                // command and leaves it stored for a later run.
                var datasource = commandDAL.GetAll(command.Command);
                if (datasource != null)
                {
                    var debugData = new DebugDataDTO
                    {
                        CommandId = command.Id.Value,
                        SiteId = App.CurrentSite.Id,
                        UserId = App.CurrentUser.Id,
                        DeviceId = deviceId,
                        EntityType = command.Command,
                        Data = JsonConvert.SerializeObject(datasource)
                    };
                    // The rows were already serialized into Data, and the whole DTO is serialized
                    // again here, so Data travels as a JSON string inside the request body.
                    var json = JsonConvert.SerializeObject(debugData);
                    var result = await new HttpRequestClient().PostJsonRequest<string>(Constants.PathDebugData, json);

                    if (result.IsSuccess)
                    {
                        // Only a successful post removes the command. A failure is logged and the
                        // command stays stored.
                        commandDAL.Delete(command.Id.Value);
                    }
                    else
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Error, "ServerCommandBLL", "ExecuteFetchDB", result.ErrorMessage, "");
                    }
                }
            }
        }

        private void Save(ServerCommand command)
        {
            commandDAL.SaveOrUpdate(command);
        }

        public async void ExecuteForceDeletion()
        {
            var commands = GetAll().Where(x => x.Code.Equals(Constants.CodeForceDelete)).ToList();
            if (commands.Count() > 0)
            {
                foreach (var command in commands)
                {
                    // Local data is cleared once for each stored force-delete command, and each
                    // command is deleted after its clear. The login page is shown only after all
                    // of them are done.
                    await App.DB.ClearLocalData();
                    commandDAL.Delete(command.Id.Value);
                }

                Xamarin.Forms.Application.Current.MainPage = new LoginPage();
            }
        }

    }
}
