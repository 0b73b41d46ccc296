/*
 * Maps a command row whose nullable integer Id is auto-incremented by SQLite on insert, with an
 * optional site and user.
 */
using SQLite;

namespace Provider
{
    public class ServerCommand
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string Code { get; set; }
        public string Command { get; set; }
        public int? SiteId { get; set; }
        public int? UserId { get; set; }
    }
}
