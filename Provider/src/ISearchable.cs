/*
 * Lets an item report whether it matches a search word.
 */
namespace Provider
{
    public interface ISearchable
    {
        bool Contains(string word);
    }
}
