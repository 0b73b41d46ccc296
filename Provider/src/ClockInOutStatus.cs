/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace Provider
{
	public class ClockInOutStatus
	{
		public ClockInOutStatus ()
		{
		}
	}
}
