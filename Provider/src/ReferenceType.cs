/*
 * Maps reference-type enum values to title strings and picks head-count reference types from a
 * roll-call action name.
 */
namespace Provider
{
	public class ReferenceType
	{
		#region public fields
		// Default value
		public static string HeadCountName = "Head Count Name";
		/// <summary>
		/// Unlike the read-only labels elsewhere, these fields are assignable. Three of them share
		/// the text "Absent Reason", so GetTitle returns the same title for head-count absences,
		/// absent reasons and non-pickup reasons.
		/// </summary>
		public static string HeadCountAbsent = "Absent Reason";

		public static string AbsentReason = "Absent Reason";
		public static string NonPickupReason = "Absent Reason";
		#endregion public fields

		#region public methods
		public static string GetTitle(ReferenceTypeEnum typeId)
		{
			switch (typeId)
			{
				case ReferenceTypeEnum.OnSiteHeadCountName:
				case ReferenceTypeEnum.PickupHeadCountName:
				case ReferenceTypeEnum.DropOffHeadCountName:
					return HeadCountName;
				case ReferenceTypeEnum.OnSiteHeadCountAbsent:
				case ReferenceTypeEnum.PickupHeadCountAbsent:
				case ReferenceTypeEnum.DropOffHeadCountAbsent:
					return HeadCountAbsent;
				case ReferenceTypeEnum.AbsentReason:
					return AbsentReason;
				case ReferenceTypeEnum.NonPickupReason:
					return NonPickupReason;
				default:
					return string.Empty;
			}
		}



		/// <summary>
		/// Asks RollCallBLL which roll-call stage the action name belongs to. On-site, delivery and
		/// pickup each map to their own head-count name type, and any other outcome gives None.
		/// </summary>
		public static ReferenceTypeEnum GetHeadCountName(string actionName)
		{
			var actionTakenFrom = new RollCallBLL().GetActionTakenFrom(actionName);
			switch (actionTakenFrom)
			{
				case RollCallBLL.ActionTakenFrom.OnSite:
					return ReferenceTypeEnum.OnSiteHeadCountName;
				case RollCallBLL.ActionTakenFrom.Delivery:
					return ReferenceTypeEnum.DropOffHeadCountName;
				case RollCallBLL.ActionTakenFrom.Pickup:
					return ReferenceTypeEnum.PickupHeadCountName;
			}
			return ReferenceTypeEnum.None;
		}

		/// <summary>
		/// Returns AbsentReason whatever actionName holds.
		/// </summary>
		public static ReferenceTypeEnum GetAbsentReason(string actionName)
		{
			return ReferenceTypeEnum.AbsentReason;
		}
		#endregion public methods
	}
}
