/*
 * Carries a server command's id, code, command text and optional site and user ids, and GetCommand
 * copies them field by field into a new ServerCommand.
 */
namespace Provider
{
    public class ServerCommandDTO
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Command { get; set; }
        public int? SiteId { get; set; }
        public int? UserId { get; set; }
        public ServerCommand GetCommand() {
            return new ServerCommand
            {
                Id = Id,
                Code = Code,
                Command = Command,
                SiteId = SiteId,
                UserId = UserId
            };
        }
    }
}
