/*
 * A pager page that lists content blocks in a vertical RecyclerView and can open scrolled to a
 * given item and pixel offset.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Support.V7.Widget;

namespace ValtaNex.Droid
{
	public class ContentPagerFragment : Android.Support.V4.App.Fragment, GenericPagerFragment
	{
		private string mTitle = null;

		public string Title
		{
			get { return mTitle; }
			set { mTitle = value; }
		}

		int mPosition;
		int mOffset;
		List<IContentBlock> mContent;
		RecyclerView mRecyclerView;
		LinearLayoutManager mLayoutManager;

		/// <summary>
		/// Content is passed through the constructor rather than arguments; MainActivity lets the
		/// system recreate no fragment.
		/// </summary>
		public ContentPagerFragment(List<IContentBlock> content, string title)
		{
			mTitle = title;
			mContent = content;
		}
		/// <summary>
		/// With the other constructor, scrollToPosition and positionOffset stay zero, so that page
		/// opens at the top.
		/// </summary>
		public ContentPagerFragment(List<IContentBlock> content, string title, int scrollToPosition, int positionOffset)
		{
			mTitle = title;
			mContent = content;
			mPosition = scrollToPosition;
			mOffset = positionOffset;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.ContentPackageLayout, container, false);

			mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.ContentRecyclerView);
			mLayoutManager = new LinearLayoutManager(Context);
			mRecyclerView.SetLayoutManager(mLayoutManager);

			// The count check keeps Last from throwing on an empty list, and a trailing warning
			// block gets no bottom padding.
			if (mContent.Count != 0 && mContent.Last() is WarningContentBlock)
			{
				mRecyclerView.SetPadding(0, 0, 0, 0);
			}

			ContentAdapter adapter = new ContentAdapter(mContent, Context);

			mRecyclerView.SetAdapter(adapter);

			// The offset is negated so the target item starts that many pixels above the top edge:
			// position 3 with offset 120 puts item 3's top 120 px out of view.
			mLayoutManager.ScrollToPositionWithOffset(mPosition, mOffset * -1);

			return view;
		}
	}
}
