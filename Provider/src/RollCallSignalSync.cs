/*
 * Maps a table that holds at most one row per site, keyed by SiteId, with no other columns.
 */
using SQLite;

namespace Provider
{
    public class RollCallSignalSync
    {
        [PrimaryKey]
        public int SiteId { get; set; }
    }
}
