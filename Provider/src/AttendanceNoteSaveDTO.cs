/*
 * Holds a set of note ids with two flags and a description to save against them.
 */
namespace Provider
{
    public class AttendanceNoteSaveDTO
    {
        public int[] Ids { get; set; }
        public bool IsOverwitten { get; set; }
        public bool IsMarkedAbsent { get; set; }
        public string Description { get; set; }
    }
}
