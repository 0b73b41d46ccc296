/*
 * Queues a data package for a site and entity, with its size and newest update time, under a
 * locally auto-incremented Id.
 */
using SQLite;
using System;

namespace Provider
{
    public class EntityQueue
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int SiteId { get; set; }
        public int EntityId { get; set; }
        public string EntityType { get; set; }
        public string Data { get; set; }
        public int DataSize { get; set; }
        public DateTime MaxUpdatedOn { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
