/*
 * Defines short codes for weekdays, "ALL" and programme types, plus helpers that return the day
 * and programme sets.
 */
namespace Provider
{
	public static class Symbol
	{
		public const string Mon = "MON";
		public const string Tue = "TUE";
		public const string Wed = "WED";
		public const string Thu = "THU";
		public const string Fri = "FRI";
		public const string Sat = "SAT";
		public const string Sun = "SUN";
		public const string All = "ALL";
		public const string ASC = "ASC";
		public const string BSC = "BSC";
		public const string HOL = "HOL";
		public const string CLS = "CLS";
		public const string SPECIAL = "SPECIAL";

		/// <summary>
		/// Builds a fresh array on each call, Monday first and without All, so a caller that
		/// changes it affects no one else.
		/// </summary>
		public static string[] GetAllDays()
		{
			return new string[] { Mon, Tue, Wed, Thu, Fri, Sat, Sun };
		}

		public static string[] GetAllProgrammes()
		{
			return new string[] { ASC, BSC, HOL, SPECIAL, CLS };
		}
	}
}
