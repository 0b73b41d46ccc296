/*
 * Holds the two gender label strings as read-only fields.
 */
namespace Provider
{
	public class GenderType
	{
		#region public fields
		public static readonly string Male = "Male";
		public static readonly string Female = "Female";
		#endregion public fields
	}
}
