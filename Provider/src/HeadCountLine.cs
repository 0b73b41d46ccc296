/*
 * Holds one child's entry in a head count. It is keyed by its own Guid string and linked to the
 * head count it belongs to through the indexed HeadCountGuid. The integer Id and HeadCountId are
 * ordinary columns, not keys, and ChildId and AttendanceId are nullable.
 */
using SQLite;
using System;

namespace Provider
{
    public class HeadCountLine
    {
        [PrimaryKey]
        public string Guid { get; set; }
        [Indexed]
        public string HeadCountGuid { get; set; }

        public int Id { get; set; }
        public int HeadCountId { get; set; }
        public int? ChildId { get; set; }
        public int? DayCount { get; set; }
        public string ChildName { get; set; }
        public string ChildPhoto { get; set; }
        public int? AttendanceId { get; set; }
        public bool IsAccounted { get; set; }
        public string Notes { get; set; }
        public decimal? Temperature { get; set; }
        public DateTime HeadCountOn { get; set; }
        public string HeadCountBy { get; set; }
        public int Status { get; set; } // 1: Confirmed Present, 2: Casual Absence, 3: Pending Present
        public bool IsDirty { get; set; }
        public bool IsActive { get; set; }
    }
}
