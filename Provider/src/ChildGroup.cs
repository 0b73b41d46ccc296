/*
 * Maps a group, keyed by GroupId alone, to a child and a group name.
 */
using SQLite;

namespace Provider
{
    public class ChildGroup
    {
        [PrimaryKey]
        public int GroupId { get; set; }
        [Indexed]
        public int ChildId { get; set; }
        public string GroupName { get; set; }

    }
}
