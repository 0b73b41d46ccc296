/*
 * A list of items, each held as object, that also carries header data for a grouped list: its
 * names, an optional button with its tap command, and a typed payload in Data.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Provider
{
    public class GroupViewModel<T>: ObservableCollection<object>
    {
        public string ButtonName { get; set; }
        public bool HasButton { get; set; }
        public ICommand OnTapped { get; set; }
        public T Data { get; set; }
        public string LongName { get; set; }
        public string ShortName { get; set; }
    }
}
