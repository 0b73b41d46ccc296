/*
 * Maps staff clock action ids to their action name strings.
 */
namespace Provider
{
	public class StaffClockActionNameType
	{
		#region fields/enums/...
		public const string ClockIn = "ClockIn";
		public const string ClockOut = "ClockOut";
		public const string Closed = "Closed";
		#endregion fields/enums/...
		#region public methods
		/// <summary>
		/// This is an instance method, so callers need an object of the class. Unlisted ids give an
		/// empty string.
		/// </summary>
		public string GetActionType(StaffClockActionId actionId)
		{
			switch (actionId)
			{
				case StaffClockActionId.ClockIn:
					return ClockIn;
				case StaffClockActionId.ClockOut:
					return ClockOut;
				case StaffClockActionId.Closed:
					return Closed;
				default:
					return string.Empty;
			}
		}
		#endregion public methods
	}
}
