/*
 * Serves a fixed list of pager fragments to a ViewPager. The page count, the fragment at each
 * position and each fragment's Title as tab text all come from the list passed in, which the
 * adapter holds by reference instead of copying.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Java.Lang;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
	class GenericFragmentPagerAdapter : FragmentPagerAdapter
	{

		private List<GenericPagerFragment> mFragments = new List<GenericPagerFragment>();

		public GenericFragmentPagerAdapter(FragmentManager fm, List<GenericPagerFragment> fragments) : base(fm)
		{
			this.mFragments = fragments;
		}

		public override int Count => mFragments.Count;


		public override Fragment GetItem(int position)
		{
			return (Fragment) mFragments[position];
		}

		public override ICharSequence GetPageTitleFormatted(int position)
		{
			return new Java.Lang.String(mFragments[position].Title);
		}
	}
}
