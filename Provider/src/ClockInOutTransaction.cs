using SQLite;
using System;

namespace Provider
{
    /// <summary>
    /// A locally queued staff clock action or sign action. The id is local and assigned by SQLite
    /// on insert.
    /// </summary>
    public class ClockInOutTransaction
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int SiteId { get; set; }
        public int StaffId { get; set; }
        public int RosterId { get; set; }
        /// <summary>
        /// ActionId only has meaning together with ActionType: 1 means Clock In for "ClockAction"
        /// but Attendance Sign In for "Attendance".
        /// </summary>
        public int ActionId { get; set; } // 1: Clock In , 2: Clock Out    & 1: Attendance Sign In, 2: Attendance Sign out, 3: Pickup Sign In, 4: Pickup Sign Out, 5: Delivery Sign In, 6: Delivery Sign Out
        public string ActionType { get; set; } // "ClockAction" & "Attendance" & "Pickup" & "Delivery"
        public string ActionMethod { get; set; } // "IN", "OUT"
        public DateTime HappenedOn { get; set; }
        /// <summary>
        /// unique file name for signature
        /// </summary>
        public string SignatureFilename { get; set; }
        public decimal? Temperature { get; set; }
    }
}
