/*
 * Describes one attendance note for a child: the note id, the child's id and name, the day and
 * time span, and the program category code and name.
 */
using System;

namespace Provider
{
    public class AttendanceNoteResponseDTO
    {
        public int Id { get; set; }
        public int ChildId { get; set; }
        public string ChildName { get; set; }
        public DateTime Day { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ProgramCategoryCode { get; set; }
        public string ProgramCategoryName { get; set; }
    }
}
