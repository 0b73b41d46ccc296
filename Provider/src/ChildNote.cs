/*
 * Holds a free-text note about a child with its creation and update times, keyed locally by
 * "SiteId_Id" once both ids are nonzero.
 */
using SQLite;
using System;

namespace Provider
{
    public class ChildNote
    {
        private string key;
        /// <summary>
        /// ChildNote Id in online database
        /// </summary>
        private int id;
        [PrimaryKey]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                // For SiteId 1 and Id 300 the key is "1_300"; a zero in either leaves Key null on
                // a new object.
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
        /// <summary>
        /// Not indexed, unlike ChildId in the other child tables.
        /// </summary>
        public int ChildId { get; set; }
        public string Note { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
    }
}
