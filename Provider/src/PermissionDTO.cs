/*
 * Carries only a permission name; GetPermission pairs it with the caller's userId.
 */
namespace Provider
{
	public class PermissionDTO
	{
		public string Name { get; set; }

		public Permission GetPermission(int userId)
		{
			return new Permission
			{
				UserId = userId,
				Name = Name
			};
		}
	}
}
