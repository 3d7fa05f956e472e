/*
 * Pager adapter that serves a given list of fragments by position. The count and the pages come
 * straight from the list passed in, which replaces the empty list the field starts with.
 */
using System.Collections.Generic;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
	internal class IndexViewAdapter : FragmentPagerAdapter
	{
		List<Fragment> mFragments = new List<Fragment>();

		public IndexViewAdapter(FragmentManager fm, List<Fragment> fragments) : base(fm)
		{
			mFragments = fragments;
		}

		public override int Count
		{
			get
			{
				return mFragments.Count;
			}
		}

		public override Fragment GetItem(int position)
		{
			return mFragments[position];
		}
	}
}
