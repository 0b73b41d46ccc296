using System.Collections.Generic;

namespace Provider
{
    /// <summary>
    /// A program of the day (a program category or a session type) with its children counts.
    /// </summary>
    public class ProgramModel
    {
        /// <summary>
        /// Id used for the entry that stands for all programs together.
        /// </summary>
        public const int ALLPROGRAMS_ID = -1;
        public int Id { get; set; }
        public int TypeId { get; set; }
        public string Name { get; set; }
        public int SignInMethodId { get; set; }
        public int SignOutMethodId { get; set; }
        public int? SchoolId { get; set; }
        public string SchoolName { get; set; }
        public int TotalCount { get; set; }
        public int AccountedCount { get; set; }
        public int UnaccountedCount
        {
            get { return TotalCount - AccountedCount; }
        }
        public IList<ProgramModel> Sessions { get; set; } = new List<ProgramModel>();
        public IList<SummaryModel> SessionSummaryList { get; set; }
    }

    /// <summary>
    /// One session of a program; it keeps the program's Id and TypeId.
    /// </summary>
    public class SessionModel : ProgramModel
    {
        public string SessionName { get; set; }
    }

    /// <summary>
    /// The daily summary counts of one session.
    /// </summary>
    public class SummaryModel
    {
        public int SessionId { get; set; }
        public string SessionName { get; set; }
        public string SessionTime { get; set; }
        public int TotalCount { get; set; }
        public int AttendedCount { get; set; }
        public int AbsentCount { get; set; }
        public int MarkedAbsentCount { get; set; }
        public int SignoutCount { get; set; }
    }

    /// <summary>
    /// A row of the daily summary list.
    /// </summary>
    public class SummaryViewModel
    {
        public SummaryModel Model { get; }

        public SummaryViewModel(SummaryModel model)
        {
            Model = model;
        }
    }
}
