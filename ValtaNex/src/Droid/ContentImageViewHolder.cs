/*
 * Caches the image view found under the image id in a content row, so an adapter can bind a
 * picture without looking it up again.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ValtaNex.Droid;

namespace ValtaNex.Droid
{
    public class ContentImageViewHolder : RecyclerView.ViewHolder
    {
        public ImageView mImage { get; private set; }

        public ContentImageViewHolder(View itemView) : base(itemView)
        {
            mImage = itemView.FindViewById<ImageView>(Resource.Id.image);
        }
    }
}
