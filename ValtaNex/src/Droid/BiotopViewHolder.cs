/*
 * Holds the image, title and description views of one biotope row, looked up once per inflated
 * row, plus the Biotop shown in it. A row tap passes that Biotop and this holder to the listener
 * given at construction. The click reads mBiotop at tap time, not at construction, so it must be
 * set when the row is bound.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Support.V4.Content;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
	public class BiotopViewHolder : RecyclerView.ViewHolder
	{
		public Biotop mBiotop { get; set; }
		public ImageView mImage { get; private set; }
		public TextView mTitle { get; private set; }
		public TextView mDescription { get; private set; }

		private RecyclerViewOnItemClickedListener<Biotop> mOnClickListener;

		public BiotopViewHolder(View itemView, RecyclerViewOnItemClickedListener<Biotop> onClickListener) : base(itemView)
		{
			mImage = itemView.FindViewById<ImageView>(Resource.Id.thumb);
			mTitle = itemView.FindViewById<TextView>(Resource.Id.tv_title);
			mDescription = itemView.FindViewById<TextView>(Resource.Id.description);

			mOnClickListener = onClickListener;

			itemView.Click += (sender, e) =>
			{
				if (mOnClickListener != null)
				{
					mOnClickListener.OnItemClicked(mBiotop, this);
				}
			};
		}
	}
}
