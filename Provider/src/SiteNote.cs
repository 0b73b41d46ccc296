/*
 * Maps a site note row keyed by the composite string '{SiteId}_{Id}', which either setter rebuilds
 * once both values are non-zero. For SiteId 12 and Id 345, the key is '12_345'. While either value
 * stays 0, the key keeps its previous value, which is null on a new object.
 */
using SQLite;
using System;
using System.Xml.Serialization;

namespace Provider
{
    public class SiteNote
    {                       
        private string key;

        private int id;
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

        private int siteId;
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

        public DateTime? Date { get; set; }
        public string UpdatedOn { get; set; }
        public int? ProgramCategoryId { get; set; }
        public string Notes { get; set; }
        public bool IsActive { get; set; }
    }
}
