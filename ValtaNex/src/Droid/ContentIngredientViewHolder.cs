/*
 * Caches the views of an ingredient row in the content list. These are an optional season header
 * (line, image and title), the ingredient image and title, an in-season label, and bookmark and
 * sank buttons. Clicks on the image and the two buttons are wired once in the constructor and
 * forwarded to the ImageClick, BookmarkClick and SankClick actions. Binding code can replace those
 * actions each time the holder is reused for another item. An action left null makes its click do
 * nothing.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ValtaNex.Droid;
using System;
using Android.Graphics;

namespace ValtaNex.Droid
{
    public class ContentIngredientViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout mSeasonHeader { get; private set; }
        public ImageView mSeasonLine { get; private set; }
        public ImageView mSeasonImage { get; private set; }
        public TextView mSeasonTitle { get; private set; }

        public ImageView mImage { get; private set; }
        public TextView mTitle { get; private set; }
        public Button mBookmark { get; private set; }
        public Button mSank { get; private set; }
        public TextView mInSeason { get; private set; }

        /// <summary>
        /// Each action is read when the click happens, not when the handler is wired, so
        /// reassigning it on rebind takes effect without adding handlers.
        /// </summary>
        public Action ImageClick { get; set; }
        public Action BookmarkClick { get; set; }
        public Action SankClick { get; set; }

        public ContentIngredientViewHolder(View itemView) : base(itemView)
        {
            mSeasonHeader = itemView.FindViewById<LinearLayout>(Resource.Id.season_header);
            mSeasonLine = itemView.FindViewById<ImageView>(Resource.Id.season_divider);
            mSeasonTitle = itemView.FindViewById<TextView>(Resource.Id.season_title);
            mSeasonImage = itemView.FindViewById<ImageView>(Resource.Id.season_image);

            mImage = itemView.FindViewById<ImageView>(Resource.Id.image);
            mTitle = itemView.FindViewById<TextView>(Resource.Id.textview_content_image_headline);
            mBookmark = itemView.FindViewById<Button>(Resource.Id.button_bookmark);
            mSank = itemView.FindViewById<Button>(Resource.Id.button_sank);
            mInSeason = itemView.FindViewById<TextView>(Resource.Id.textview_in_season);

            // The null checks are needed because the actions are assigned after construction and
            // may never be assigned.
            mImage.Click += delegate {

                if (ImageClick != null)
                {
                    ImageClick();
                }

            };

            mBookmark.Click += delegate
            {
                if (BookmarkClick != null)
                {
                    BookmarkClick();
                }

            };

            mSank.Click += delegate
            {
                if (SankClick != null)
                {
                    SankClick();
                }

            };
        }
    }
}
