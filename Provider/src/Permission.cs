/*
 * Maps one named permission granted to a user; the table has no primary key and is indexed on
 * UserId, so a user can have many rows.
 */
using SQLite;

namespace Provider
{
	public class Permission
	{	
        [Indexed]
		public int UserId { get; set; }
		public string Name { get; set; }
     }
}
