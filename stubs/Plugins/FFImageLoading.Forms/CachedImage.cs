// Stand-in for the FFImageLoading.Forms plug-in: a CachedImage is a Xamarin.Forms Image; no renderer runs here,
// so its transformations are kept, not drawn.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading
{
    // The app imports this namespace but calls none of its members.
    internal static class NamespaceHolder
    {
    }
}
