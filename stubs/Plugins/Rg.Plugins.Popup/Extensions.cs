// Stand-in for the Rg.Plugins.Popup plug-in: the app imports this namespace but calls none of its members.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NamespaceHolder
    {
    }
}
