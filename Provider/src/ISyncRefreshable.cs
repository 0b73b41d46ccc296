/*
 * Contract for a refresh that runs synchronously and returns nothing.
 */
namespace Provider
{
    public interface ISyncRefreshable
    {
        void Refresh();
    }
}
