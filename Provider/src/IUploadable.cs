/*
 * Describes an upload with a URL, a data URI and a file name.
 */
namespace Provider
{
    public interface IUploadable
    {
        string Url { get; set; }
        string DataUri { get; set; }
        string FileName { get; set; }
    }
}
