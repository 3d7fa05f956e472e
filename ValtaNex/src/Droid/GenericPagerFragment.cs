/*
 * Contract for fragments in a pager that each supply a title string.
 */
namespace ValtaNex.Droid
{
    public interface GenericPagerFragment
    {
        string Title { get; }
    }
}
