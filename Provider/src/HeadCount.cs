using System;
using SQLite;

namespace Provider
{
    /// <summary>
    /// A head count as stored on the device until it is uploaded. Its lines point at it by Guid;
    /// the accounted count is counted from them (HeadCountDAL.Get).
    /// </summary>
    public class HeadCount
    {
        [PrimaryKey]
        public string Guid { get; set; }
        /// <summary>
        /// 0 until the server has the head count.
        /// </summary>
        public int Id { get; set; }
        public int TypeId { get; set; }
        public int SiteId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProgramName { get; set; }
        public string GroupName { get; set; }
        public string SessionName { get; set; }
        public int TotalCount { get; set; }
        public DateTime HeadCountOn { get; set; }
        public string HeadCountBy { get; set; }
        public bool IsDirty { get; set; }
    }

    /// <summary>
    /// The kind of a head count (HeadCount.TypeId), one per sign-out action.
    /// </summary>
    public enum HeadCountType
    {
        SignOut = 1,
        PickupSignOut = 2,
        DeliverySignOut = 3
    }
}
