// Stand-in for the FFImageLoading.Transformations plug-in: names the circle crop a CachedImage asks for; no renderer
// runs here to draw it.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
