/*
 * Shows biotopes as RecyclerView rows, each with a title, a description and an image picked by the
 * biotope's ID. Each holder gets its biotope and the click listener, so taps report the tapped
 * item. Glide loads each image with a fade-in. Every row's minimum height is a quarter of the
 * parent's measured height.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
    ///<summary>
    /// Adapter for Biotope list. Used in Biotope page
    /// </summary>

	public class BiotopAdapter : RecyclerView.Adapter
	{
		/// <summary>
		/// The caller's list, held by reference. ItemCount and binding read it directly.
		/// </summary>
		private List<Biotop> mBiotop;
		private Context mContext;
        private RecyclerViewOnItemClickedListener<Biotop> mListener;

        private int mHeight;

		public BiotopAdapter(List<Biotop> biotop, Context context, RecyclerViewOnItemClickedListener<Biotop> listener)
        {
			mBiotop = biotop;
			mContext = context;
            mListener = listener;
		}

		public override int ItemCount{ get { 
				return mBiotop.Count;
			} }

		public override async void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var holderCasted = holder as BiotopViewHolder;

			holderCasted.mTitle.Text = mBiotop[position].Title;
			holderCasted.mDescription.Text = mBiotop[position].Description;
			// Stored on the holder so its click listener can report which biotope was tapped.
			holderCasted.mBiotop = mBiotop[position];

            //Biotope Pictures
            Java.Lang.Object source = Resource.Drawable.birtoutside;

            // IDs 2, 3 and 4 get their own images, and any other ID keeps the default set above.
            if (mBiotop[position].ID == 2)
                source = Resource.Drawable.bushoutside;
            else if (mBiotop[position].ID == 3)
                source = Resource.Drawable.marchoutside;
            else if (mBiotop[position].ID == 4)
                source = Resource.Drawable.shoreoutside;

            // Load images and fade into view
            Glide.With(mContext)
                 .Load(source)
                 .Listener(new GlideReadyAnimationListener(mContext, holderCasted.mImage, Resource.Animation.fade_in))
                 .DontAnimate()
                 .Animate(Resource.Animation.abc_fade_in)
                 .Into(holderCasted.mImage);
        }

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var v = LayoutInflater
               .From(parent.Context)
               .Inflate(Resource.Layout.ListItemBiotope, parent, false);

            // Rounded up so four rows fill the parent. A parent of 1000 px gives 250, and 1001 px
            // gives 251. The value is computed again for every holder created.
            mHeight = (int)Math.Ceiling(parent.MeasuredHeight / 4d);
            v.SetMinimumHeight(mHeight);

            // The same listener goes to every holder, and the holder passes it the biotope bound
            // to it.
            return new BiotopViewHolder(v, mListener);
        }
	}
}
