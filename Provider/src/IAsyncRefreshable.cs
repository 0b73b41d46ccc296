/*
 * Contract for a refresh that callers can await as a Task.
 */
using System.Threading.Tasks;

namespace Provider
{
    public interface IAsyncRefreshable
    {
        Task RefreshAsync();
    }
}
