namespace Provider
{
    /// <summary>
    /// A head-count line as the pages and the upload use it.
    /// </summary>
    public class HeadCountLineModel : HeadCountLine
    {
        /// <summary>
        /// Builds a new storage record from the current values.
        /// </summary>
        public HeadCountLine GetDBHeadCountLine()
        {
            return new HeadCountLine
            {
                Guid = Guid,
                HeadCountGuid = HeadCountGuid,
                Id = Id,
                HeadCountId = HeadCountId,
                ChildId = ChildId,
                DayCount = DayCount,
                ChildName = ChildName,
                ChildPhoto = ChildPhoto,
                AttendanceId = AttendanceId,
                IsAccounted = IsAccounted,
                Notes = Notes,
                Temperature = Temperature,
                HeadCountOn = HeadCountOn,
                HeadCountBy = HeadCountBy,
                Status = Status,
                IsDirty = IsDirty,
                IsActive = IsActive
            };
        }
    }
}
