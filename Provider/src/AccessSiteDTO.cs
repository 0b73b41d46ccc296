/*
 * Converts between the AccessSite entity and a flat transfer object in both directions; a round
 * trip yields a new AccessSite with equal values.
 */
namespace Provider
{
    /// <summary>
    /// Transfer shape for an access site; both conversions copy the same four fields.
    /// </summary>
    public class AccessSiteDTO
    {
        public AccessSiteDTO()
        {

        }

        /// <summary>
        /// A null accessSite throws NullReferenceException at the first field read, and no field is
        /// set.
        /// </summary>
        public AccessSiteDTO(AccessSite accessSite)
        {
            this.Id = accessSite.Id;
            this.UserId = accessSite.UserId;
            this.Name = accessSite.Name;
            this.TypeId = accessSite.TypeId;
        }

        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public int TypeId { get; set; }

        public AccessSite GetAccessSite()
        {
            return new AccessSite
            {
                Id = Id,
                UserId = UserId,
                Name = Name,
                TypeId = TypeId
            };
        }
    }
}
