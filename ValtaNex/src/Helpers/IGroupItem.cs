/*
 * Contract for items with a settable title and a numeric ID.
 */
namespace ValtaNex.Helpers
{
    public interface IGroupItem
    {
        string Title { get; set; }

        int ID { get; set; }
    }
}
