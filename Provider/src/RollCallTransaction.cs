/*
 * Maps a roll-call action row keyed by a string Id. It holds the attendance and action, the
 * happened and keyed times, who keyed and signed it, an optional contact, absence reason, note and
 * temperature, and the signature image, along with upload, retry-count and error bookkeeping.
 */
using SQLite;
using System;

namespace Provider
{
    public class RollCallTransaction
    {
        [PrimaryKey]
        public string Id { get; set; }
        public int AttendanceId { get; set; }
        public int SiteId { get; set; }        
        public int ActionId { get; set; }
        public DateTime HappenedOn { get; set; }
        public DateTime KeyedOn { get; set; }
        public string KeyedBy { get; set; }
        public string SignedBy { get; set; }
        public string SignatureImage { get; set; }
        public int? ContactId { get; set; }
        public string ContactName { get; set; }
        public string AbsentReason { get; set; }
        public string Note { get; set; }
        public decimal? SignInTemperature { get; set; }
        public bool IsImageUploaded { get; set; }
        public int RetryCount { get; set; }
        public string Error { get; set; }
        public bool IsActive { get; set; }
    }
}
