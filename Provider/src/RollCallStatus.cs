namespace Provider
{
	public static class RollCallStatus
	{
		/// <summary>
		/// Attendance roll-call status values (see RollCallStatusEnum): none, signed in (or being
		/// signed in), and the released states after sign-out. SingInDone is the highest sign-in
		/// state, so a status above it counts as signed out.
		/// </summary>
		public const int NoShow = (int)RollCallStatusEnum.Unaccouted;
		public const int SingedIn = (int)RollCallStatusEnum.SignedIn;
		public const int SingingIn = (int)RollCallStatusEnum.SignedInBatch;
		public const int SingInDone = (int)RollCallStatusEnum.AbsentBatch;
		public const int ChildRelease = (int)RollCallStatusEnum.In_SignedOut;
		public const int SecurityCodeReleased = (int)RollCallStatusEnum.SignedOut;
		public const int DeleveryAuthorized = (int)RollCallStatusEnum.In_SignedOutBatch;
		public const int DeliderAuthorizeCodeReleased = (int)RollCallStatusEnum.SignedOutBatch;

		#region public methods
		/// <summary>
		/// Delivery counts as on site, as well as OnSite.
		/// </summary>
		public static bool IsOnSite(int statusId)
		{
			switch (statusId)
			{
				case RollCallStatusBLL.OnSite:
				case RollCallStatusBLL.Delivery:
					return true;
				default:
					return false;
			}
		}
		#endregion public methods
	}

	/// <summary>
	/// The on-site statuses RollCallStatus.IsOnSite accepts.
	/// </summary>
	public static class RollCallStatusBLL
	{
		public const int OnSite = RollCallStatus.SingedIn;
		public const int Delivery = RollCallStatus.SingingIn;
	}
}
