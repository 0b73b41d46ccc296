namespace Provider
{
	public static class RollCallStatus
	{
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
}
