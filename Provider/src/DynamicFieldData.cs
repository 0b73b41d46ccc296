/*
 * Stores one value of a configurable field for an entity, together with the field's definition:
 * name, data type, and required and editable flags. The row key is "SiteId_Id", set by whichever
 * of the two setters runs second once both values are nonzero.
 */
using SQLite;
using System;

namespace Provider
{
    public class DynamicFieldData
    {
        private string key;
        /// <summary>
        /// DynamicFieldData Id in online database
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
        /// EntityId and DynamicFieldId tie the value to its owner and its field definition, but
        /// neither column is indexed.
        /// </summary>
        public int EntityId { get; set; }
        public string FieldValue { get; set; }
        public int DynamicFieldId { get; set; }
        public int HeadOfficeId { get; set; }
        public int EntityName { get; set; }
        public string Name { get; set; }
        public int DataType { get; set; }
        public bool IsRequired { get; set; }
        public bool IsEditable { get; set; }
        public bool FieldIndex { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// A DateTime here, whereas most other tables keep UpdatedOn as a string.
        /// </summary>
        public DateTime UpdatedOn { get; set; }
    }
}
