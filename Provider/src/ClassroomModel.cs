/*
 * Holds per-classroom school details and counts, with UnaccountedCount derived from them.
 */
namespace Provider
{
    public class ClassroomModel
    {
        public static int ALL_CLASSROOM_ID = -1;
        public bool IsAllClassroom { get; set; }
        public int? SchoolId { get; set; }
        public string SchoolName { get; set; }
        public string Name { get; set; }
        public int TotalCount { get; set; }
        public int AccountedCount { get; set; }
        public int UnaccountedCount
        {
            get
            {
                // Worked out on each read, so 20 total and 15 accounted gives 5; the result goes
                // below zero if AccountedCount exceeds TotalCount.
                return TotalCount - AccountedCount;
            }
        }
    }
}
