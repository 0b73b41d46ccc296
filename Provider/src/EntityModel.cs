namespace Provider
{
    /// <summary>
    /// A download status row as EntityDAL reads it.
    /// </summary>
    public class EntityModel : Entity
    {
        /// <summary>
        /// The row to store in the Entity table.
        /// </summary>
        public Entity Entity => new Entity
        {
            SiteId = SiteId,
            EntityId = EntityId,
            EntityType = EntityType,
            FlagInitialUpdated = FlagInitialUpdated,
            LastUpdated = LastUpdated,
            DownloadStatus = DownloadStatus
        };
    }
}
