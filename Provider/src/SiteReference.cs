/*
 * Maps a typed reference string for a site, with an auto-increment Id so that one site can hold
 * many references.
 */
using SQLite;

namespace Provider
{
	public class SiteReference
	{
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int TypeId { get; set; }
        public string Reference { get; set; }
        public int SiteId { get; set; }
    }
}
