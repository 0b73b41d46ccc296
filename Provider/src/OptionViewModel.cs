/*
 * Pairs a display name with an arbitrary data object for use as one choice in a list.
 */
namespace Provider
{
    public class OptionViewModel
    {
        public string Name { get; set; }
        public object Data { get; set; }
        public OptionViewModel(string name, object data)
        {
            Name = name;
            Data = data;
        }
    }
}
