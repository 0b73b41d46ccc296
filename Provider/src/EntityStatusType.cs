/*
 * Members after Ready count upward: Downloading 2, Done 3, Error 4, Modified 5.
 */
namespace Provider
{
    public enum EntityStatusType
    {
        Ready = 1,
        Downloading,
        Done,
        Error,
        Modified
    }
}
