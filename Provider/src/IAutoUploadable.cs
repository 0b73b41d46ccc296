/*
 * Exposes one read-only flag telling whether head count is allowed.
 */
namespace Provider
{
    public interface IAutoUploadable
    {
        bool IsHeadCountAllow { get; }
    }
}
