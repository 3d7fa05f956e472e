/*
 * Callback contract with one notification that a list is ready.
 */
namespace ValtaNex.Droid
{
    public interface IndexListCallback
    {
        void ListReady();
    }
}
