namespace Provider
{
    /// <summary>
    /// A profile photo to upload for an entity (e.g. a Contact), as a base64 data URI.
    /// </summary>
    public class ProfileImageModel : IUploadable
    {
        public string Url { get; set; }
        public string DataUri { get; set; }
        public string FileName { get; set; }
        public int EntityId { get; set; }
        public string EntityType { get; set; }
    }
}
