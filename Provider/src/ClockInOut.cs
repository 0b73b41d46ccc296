/*
 * Works out a roster entry's clock state from its ClockIn and ClockOut values. There are two
 * overloads, one for StaffRosterModel and one for StaffRoster, and both apply the same checks.
 */
namespace Provider
{
	public static class ClockInOut
	{
		public enum Status
		{
			Error = -1,
			None = 0,
			ClockedIn = 1,
			ClockedOut = 2
		}
		/// <summary>
		/// With no ClockIn the result is None. ClockIn without ClockOut gives ClockedIn, and both
		/// values set gives ClockedOut.
		/// </summary>
		public static Status GetStatus(StaffRosterModel model)
		{
			if (!model.ClockIn.HasValue)
				return Status.None;
			else
			{
				if (model.ClockIn.HasValue && !model.ClockOut.HasValue)
					return Status.ClockedIn;
			}

			if (model.ClockOut.HasValue)
				return Status.ClockedOut;

			return Status.Error;
		}

		public static Status GetStatus(StaffRoster model)
		{
			if (!model.ClockIn.HasValue)
				return Status.None;
			else
			{
				if (model.ClockIn.HasValue && !model.ClockOut.HasValue)
					return Status.ClockedIn;
			}

			if (model.ClockOut.HasValue)
				return Status.ClockedOut;

			return Status.Error;
		}
	}
}
