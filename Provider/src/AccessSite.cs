/*
 * Holds one user's access to one site, keyed in SQLite by a string that the UserId and Id setters
 * rebuild whenever both ids are nonzero.
 */
using System;

namespace Provider
{
    public class AccessSite
    {
        private string key;
        private int userId, id;

        public int UserId { get
            {
                return userId;
            }
            set
            {
                userId = value;
                // The key is only rebuilt once both ids are set, so the order of assignment does
                // not matter: UserId 5 and Id 12 give "5_12". Setting either id to 0 leaves the
                // old Key unchanged.
                if(value != 0 && id != 0)
                {
                    Key = String.Format("{0}_{1}", value, id);
                }
            }
        }
        public int Id {
            get
            {
                return id;
            }
            set
            {
                id = value;
                if (value != 0 && userId != 0)
                {
                    Key = String.Format("{0}_{1}", userId, value);
                }
            }
        }
        /// <summary>
        /// Key comes from the two ids; its public setter makes it a stored column.
        /// </summary>
        [SQLite.PrimaryKey]
        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }
        public String Name { get; set; }
        public int TypeId { get; set; }
    }
}
