/*
 * Holds the views of one season row in the content list. They are looked up once when the holder
 * is built, so binding code can set header, line, image and title without searching again.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
    public class ContentSeasonViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout mSeasonHeader { get; private set; }

        public ImageView mSeasonLine { get; private set; }

        public ImageView mSeasonImage { get; private set; }

        public TextView mSeasonTitle { get; private set; }
        
        /// <summary>
        /// FindViewById returns null for an id the inflated row lacks, and the matching property
        /// then stays null.
        /// </summary>
        public ContentSeasonViewHolder(View itemView) : base(itemView)
        {
            mSeasonHeader = itemView.FindViewById<LinearLayout>(Resource.Id.contentSeasonHeader);
            mSeasonLine = itemView.FindViewById<ImageView>(Resource.Id.contentSeasonImgLine);
            mSeasonTitle = itemView.FindViewById<TextView>(Resource.Id.contentSeasonTitle);
            mSeasonImage = itemView.FindViewById<ImageView>(Resource.Id.contentSeasonImgSrc);

        }
    }
}
