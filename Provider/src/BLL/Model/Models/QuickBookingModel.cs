/*
 * Data shapes for quick booking: two request bodies that BookingBLL serializes to JSON, and a
 * session model that is fetched from the server and also sent back inside holiday requests.
 */
using System.Collections.Generic;

namespace Provider.BLL.Model.Models
{
    public class QuickBookingModel
    {
        public int SiteId { get; set; }
        public int[] ChildIds { get; set; }
        public int[] SptIds { get; set; }
    }

    public class QuickBookingHolidayModel
    {
        public int SiteId { get; set; }
        public int[] ChildIds { get; set; }
        public IEnumerable<QuickBookingSessionModel> Sessions { get; set; }
    }

    public class QuickBookingSessionModel
    {
        /// <summary>
        /// TypeId is compared with ProgramTypeEnum values to choose between the regular and the
        /// holiday upload.
        /// </summary>
        public int TypeId { get; set; }
        public int SessionId { get; set; }
        public string SessionName { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        public string DisplayName { get; set; }
    }

}
