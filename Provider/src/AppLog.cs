/*
 * Holds one application log row for SQLite, recording the user, the site, the app and device
 * details, the level, the message and the stack trace, and when it was created.
 */
using System;

namespace Provider
{
    public class AppLog
    {
        /// <summary>
        /// Id is nullable and marked AutoIncrement, so the database assigns the number when a row
        /// is inserted.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int? Id { get; set; }
        public int UserId { get; set; }
        public int SiteId { get; set; }
        public String UserName { get; set; }
        public String SiteName { get; set; }
        public string AppVersion { get; set; }
        public string DevicePlatform { get; set; }
        public string DeviceVersion { get; set; }
        public string DeviceVersionNumber { get; set; }
        public string Level { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Module { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
