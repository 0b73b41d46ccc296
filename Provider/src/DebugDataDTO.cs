/*
 * Plain bag of command, site, user, device, entity type and data text, with no behaviour.
 */
namespace Provider
{
    public class DebugDataDTO
    {
        public int CommandId { get; set; }
        public int SiteId { get; set; }
        public int UserId { get; set; }
        public string DeviceId { get; set; }
        public string EntityType { get; set; }
        public string Data { get; set; }
    }
}
