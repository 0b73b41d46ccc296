/*
 * Maps a parent note row whose primary key Key is built as '{SiteId}_{Id}' once Id and SiteId are
 * both non-zero. Notes with the same Id at different sites therefore get different keys. Either
 * setter can complete the key, so the order of assignment does not matter; while either value is
 * 0, Key keeps its previous value.
 */
using System;
using SQLite;
using System.Xml.Serialization;

namespace Provider
{
	public class ParentNote
	{
        private string key;
        private int id;
        private int siteId;
        public int Id
        {
		    get { return id; }
		    set
		    {
			    id = value;
			    if (value != 0 && SiteId != 0)
			    {
				    Key = $"{SiteId}_{value}";
			    }
		    }
        }
        public int SiteId
        {
		    get { return siteId; }
		    set
		    {
			    siteId = value;
			    if (value != 0 && Id != 0)
			    {
				    Key = $"{value}_{Id}";
			    }
		    }
        }
        [PrimaryKey]
        public string Key
        {
		    get { return key; }
		    set
		    {
			    key = value;
		    }
        }
        [Indexed]       
		public int ParentId { get; set; }
		public string Note { get; set; }
		public DateTime NoteDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
	}
}
