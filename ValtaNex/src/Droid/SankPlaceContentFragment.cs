/*
 * Shows one place's page: an audio player for its first audio entry, its description, an image
 * slideshow with previous and next arrows and a dot indicator, and a list of content blocks.
 * DataUpdated loads the audio, contents and images from the place, checks after its awaits that
 * the fragment is still added, and then rebuilds the slideshow and list adapters. It runs once
 * when the view is created and again on every database update of place data; the fragment stays
 * subscribed from OnCreate to OnDestroy. OnPageSelected keeps the arrows in step with the
 * slideshow position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Android.Graphics;
using Android.Support.V7.Widget;
using Calligraphy;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;

namespace ValtaNex.Droid
{
    public class SankPlaceContentFragment : Android.Support.V4.App.Fragment, Android.Support.V4.View.ViewPager.IOnPageChangeListener, GenericPagerFragment
    {
        string mTitle;
        /// <summary>
        /// Place shown by this page; set by newInstance and read on every reload.
        /// </summary>
        public RenvezaPlace mSankPlace;
        RecyclerView mRecyclerView;
        RecyclerView.LayoutManager mLayoutManager;
        TextView mDescription;
        
        ImageView mPrev;
        ImageView mNext;

        ViewPager mViewPagerSlideshow;
        TabLayout mTabLayoutSlideshow;
        /// <summary>
        /// Replaced on each reload; OnPageSelected reads its Count, so DataUpdated sets it before
        /// calling OnPageSelected.
        /// </summary>
        GenericFragmentPagerAdapter mAdapterSlideshow;
        
        /// <summary>
        /// Any update that includes place data reloads the whole page, whichever place changed.
        /// </summary>
        void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
        {
            if (e.WasTypeUpdated<RenvezaPlace>())
            {
                DataUpdated(null, null);
            }
        }

        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
        }

        public static SankPlaceContentFragment newInstance(RenvezaPlace sankPlace, string title)
        {
            // The place and title are kept in fields, not in arguments; MainActivity lets the
            // system rebuild no fragment.
            return new SankPlaceContentFragment() { mSankPlace = sankPlace, mTitle = title };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.SankPlaceContentFragmentLayout, container, false);

            mDescription = view.FindViewById<TextView>(Resource.Id.textViewDescription);
            mPrev = view.FindViewById<ImageView>(Resource.Id.image_view_arrow_left);
            mNext = view.FindViewById<ImageView>(Resource.Id.image_view_arrow_right);
            mViewPagerSlideshow = view.FindViewById<ViewPager>(Resource.Id.slideshow_images);
            mTabLayoutSlideshow = view.FindViewById<TabLayout>(Resource.Id.SlideshowTabLayout);

            // The tab layout serves as the slideshow's dot indicator, and the fragment itself
            // listens for page changes to update the arrows.
            mTabLayoutSlideshow.SetupWithViewPager(mViewPagerSlideshow);
            mViewPagerSlideshow.AddOnPageChangeListener(this);

            mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewContent);
            mLayoutManager = new LinearLayoutManager(Context);
            mRecyclerView.SetLayoutManager(mLayoutManager);

            mRecyclerView.NestedScrollingEnabled = false;

            // ViewPager clamps out-of-range items, and the arrows are hidden at the ends, so pos -
            // 1 at the first image or pos + 1 at the last one stays in range.
            mPrev.Click += (object sender, EventArgs e) =>
            {
                int pos = mViewPagerSlideshow.CurrentItem;
                mViewPagerSlideshow.SetCurrentItem(pos - 1, true);
            };

            mNext.Click += (object sender, EventArgs e) =>
            {
                int pos = mViewPagerSlideshow.CurrentItem;
                mViewPagerSlideshow.SetCurrentItem(pos + 1, true);
            };

            // First load, which fills the views just found before any database event arrives.
            DataUpdated(null, null);

            return view;
        }

        /// <summary>
        /// Being async void, callers never wait for it, and a later call can run while an earlier
        /// one is still awaiting; each call rebuilds every part of the page.
        /// </summary>
        public async void DataUpdated(Database db, EventArgs e)
        {
            // Audio
            var audio = await mSankPlace.Audio();
            // A page left, or taken out of its pager, while the query ran is no longer added and
            // is not filled; it is filled when it is added again.
            if (!IsAdded)
            {
                return;
            }
            if (audio.Count > 0)
            {
                // Only the first audio entry gets a player; replacing the container means a reload
                // never stacks a second player. The container is in this page's own view.
                ChildFragmentManager.BeginTransaction().SetTransition(Android.Support.V4.App.FragmentTransaction.TransitFragmentFade)
                               .Replace(Resource.Id.audioPlayer, AudioPlayerFragment.newInstance(audio.First())).Commit();
            }

            // Description
            if (!string.IsNullOrWhiteSpace(mSankPlace.Description))
            {
                mDescription.Text = mSankPlace.Description;
                mDescription.Visibility = ViewStates.Visible;
            }
            else
            {
                mDescription.Visibility = ViewStates.Gone;
            }

            // Content
            var _content = await mSankPlace.Contents();
            // The contents are turned into the blocks that ContentAdapter shows.
            List<IContentBlock> content = Content.ToContentBlocks(_content);

            // Images
            var fragments_slideshow = new List<GenericPagerFragment>();

            foreach (RenvezaPlaceImage i in await mSankPlace.Images())
            {
                fragments_slideshow.Add(SlideshowImageFragment.newInstance(i.Url));
            }
            // Checked again because the contents and images were awaited after the first check.
            if (!IsAdded)
            {
                return;
            }

            // The dot indicator is pointless with one image or none, so it is hidden; it is not
            // shown again on later reloads.
            if (fragments_slideshow.Count <= 1)
            {
                mTabLayoutSlideshow.Visibility = ViewStates.Gone;
            }

            // The new adapter holds one slideshow fragment for each image URL.
            mAdapterSlideshow = new GenericFragmentPagerAdapter(ChildFragmentManager, fragments_slideshow);
            mViewPagerSlideshow.Adapter = mAdapterSlideshow;

            // New Recycler adapter
            var myAdapter = new ContentAdapter(content, Context);            
            mRecyclerView.SetAdapter(myAdapter);

            // The arrows are set for the current item right after the new adapter is in place.
            // Example with 3 images: at item 0 previous is hidden and next is shown; at item 2
            // next is hidden.
            OnPageSelected(mViewPagerSlideshow.CurrentItem);

        }

        /// <summary>
        /// Both scroll callbacks are empty; only OnPageSelected of the listener is used.
        /// </summary>
        public void OnPageScrollStateChanged(int state)
        {

        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {

        }

        public void OnPageSelected(int position)
        {
            if (position == 0)
            {
                mPrev.Visibility = ViewStates.Gone;
            }
            else
            {
                mPrev.Visibility = ViewStates.Visible;
            }

            // Next is hidden on the last image, and also when there are no images, where position
            // 0 would not equal Count - 1 = -1.
            if (position == mAdapterSlideshow.Count - 1 || mAdapterSlideshow.Count == 0)
            {
                mNext.Visibility = ViewStates.Gone;
            }
            else
            {
                mNext.Visibility = ViewStates.Visible;
            }
        }
    }

}
