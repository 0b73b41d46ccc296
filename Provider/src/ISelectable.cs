/*
 * Holds a selected item of type T and an awaitable selection callback.
 */
using System.Threading.Tasks;

namespace Provider
{
    public interface ISelectable<T>
    {
        T ItemSelected { get; set; }

        Task OnItemSelectedCallback();
    }
}
