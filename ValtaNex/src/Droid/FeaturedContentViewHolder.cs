/*
 * Holds the views of one featured-content card and forwards its clicks. The adapter sets
 * mFeaturedContent on each bind. The click handler, wired once in the constructor, passes that
 * item and this holder to the listener.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
	public class FeaturedContentViewHolder : RecyclerView.ViewHolder
	{
		public FeaturedContent mFeaturedContent { get; set; }
		private RecyclerViewOnItemClickedListener<FeaturedContent> mOnClickListener;
		public FrameLayout mRow { get; set; }
		public ImageView mImage { get; private set; }
		public TextView mTitle { get; private set; }
		public TextView mSubTitle { get; private set; }


		public FeaturedContentViewHolder(View itemView, RecyclerViewOnItemClickedListener<FeaturedContent> onClickListener) : base(itemView)
		{
			mRow = itemView.FindViewById<FrameLayout>(Resource.Id.grid_row);
			mImage = itemView.FindViewById<ImageView>(Resource.Id.image);
			mTitle = itemView.FindViewById<TextView>(Resource.Id.title);
			mSubTitle = itemView.FindViewById<TextView>(Resource.Id.subtitle);
			mOnClickListener = onClickListener;

			// The item is read when the click happens, not when the handler is attached, so a
			// reused holder reports its latest bound item. With no listener, the click does
			// nothing.
			itemView.Click += (sender, e) =>
			{
				if (mOnClickListener != null)
				{
					mOnClickListener.OnItemClicked(mFeaturedContent, this);
				}

			};
		}
	}
}
