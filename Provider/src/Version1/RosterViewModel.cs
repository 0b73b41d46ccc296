namespace Provider.Version1
{
    /// <summary>
    /// One row of a staff member's clockings for a day. The row made without a roster is the
    /// group's heading row and holds the column titles.
    /// </summary>
    public class RosterViewModel
    {
        public StaffRosterModel Model { get; }

        public bool IsHeader
        {
            get { return Model == null; }
        }

        public RosterViewModel()
        {
        }

        public RosterViewModel(StaffRosterModel roster)
        {
            Model = roster;
        }

        public string RosterTime
        {
            get { return IsHeader ? AppResources.RosterTime : string.Format("{0} - {1}", Model.StartDate.ToString("t"), Model.EndDate.ToString("t")); }
        }

        public string ActualTime
        {
            get
            {
                if (IsHeader)
                {
                    return AppResources.ActualTime;
                }
                return string.Format("{0} - {1}", Model.ClockIn?.ToString("t") ?? "--", Model.ClockOut?.ToString("t") ?? "--");
            }
        }

        public string Temperature
        {
            get
            {
                if (IsHeader)
                {
                    return AppResources.Temperature;
                }
                return string.Format("{0} / {1}", Model.ClockInTemperature?.ToString("0.0") ?? "--", Model.ClockOutTemperature?.ToString("0.0") ?? "--");
            }
        }
    }
}
