/*
 * Holds the text view of one warning row in the content list, found once when the row is created
 * so binding only sets its text.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
    public class ContentWarningViewHolder : RecyclerView.ViewHolder
    {
        public TextView mWarning { get; private set; }
        
        public ContentWarningViewHolder(View itemView) : base(itemView)
        {
            mWarning = itemView.FindViewById<TextView>(Resource.Id.warningText);
        }
    }
}
