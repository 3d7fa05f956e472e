/*
 * Feeds a RecyclerView with featured content items, one card per item. OnCreateViewHolder inflates
 * the card and gives each holder the shared click listener. OnBindViewHolder fills in the card's
 * text and image and stores the item on the holder, so a click reports that item.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using ValtaNex.Helpers;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
	public class FeaturedContentAdapter : RecyclerView.Adapter
	{
		private List<FeaturedContent> mFeaturedContent;
		private Context mContext;
		private RecyclerViewOnItemClickedListener<FeaturedContent> mListener;

		public FeaturedContentAdapter(List<FeaturedContent> featuredContent, Context context, RecyclerViewOnItemClickedListener<FeaturedContent> listener)
		{
			mFeaturedContent = featuredContent;
			mContext = context;
			mListener = listener;
		}

		public override int ItemCount
		{
			get
			{
				return mFeaturedContent.Count;
			}
		}

		/// <summary>
		/// The item is stored on the holder so its click handler reports the item currently shown.
		/// The texts are set at once; the teaser image is loaded afterwards, asynchronously.
		/// </summary>
		public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			FeaturedContentViewHolder h = holder as FeaturedContentViewHolder;
			h.mTitle.Text = mFeaturedContent[position].Title;
			h.mSubTitle.Text = mFeaturedContent[position].SubTitle;
			h.mFeaturedContent = mFeaturedContent[position];
			await Utils.LoadRemoteImageUrl(h.mImage, mContext, mFeaturedContent[position].Teaser_Image);
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.grid_item_generic, parent, false);
			// Each card is at least the list's measured height divided by 3.5, rounded up. A 1000
			// px list gives 1000 / 3.5 = 285.7, so 286 px.
			var height = (int)Math.Ceiling((parent.MeasuredHeight / 3.5));
			itemView.SetMinimumHeight(height);
			return new FeaturedContentViewHolder(itemView, mListener);
		}
	}
}
