/*
 * Runs the introduction as swipeable pages. There is one page per intro step for the adult or
 * child mode, then a final page: a disclaimer for adults or a ready page for children. The mode
 * comes from the launching intent. In adult mode, the skip button jumps to the final page, and
 * OnPageSelected hides the button there. IntroStepAdapter serves the built list to the ViewPager.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.View;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.Design.Widget;
using Android.Graphics;
using Android.App;
using Android.Views;
using ValtaNex.Models;
using Android.Content;
using Fragment = Android.Support.V4.App.Fragment;

namespace ValtaNex.Droid
{
	[Activity(Label = "@string/app_name", WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class IntroActivity : BaseActivity, ViewPager.IOnPageChangeListener
	{
		List<Fragment> mFragments = new List<Fragment>();
		public static readonly string MODE_ACTION = "MODE";
		public static readonly string CHILD_MODE = "child";
		public static readonly string ADULT_MODE = "adult";
		private ViewPager mViewPager;
		private string mMode = ADULT_MODE;
		private Button mSkip;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// The pages keep their steps in fields, so the saved state is not handed on: the
			// system restores no page fragment, and the pages below are built afresh.
			base.OnCreate(null);

			MixPanelClient.Instance.Track(MixPanelClient.OPENED_INTRO);

			SetContentView(Resource.Layout.activity_intro);

			var buttonWrapper = FindViewById<LinearLayout>(Resource.Id.button_wrapper);

			mViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);

			var tabLayout = FindViewById<Android.Support.Design.Widget.TabLayout>(Resource.Id.intro_tablayout);

			mSkip = FindViewById<Button>(Resource.Id.skip_button);

			// A missing extra means adult mode; any value other than ADULT_MODE behaves as child
			// mode, because every later check compares against ADULT_MODE.
			mMode = Intent.GetStringExtra(MODE_ACTION) ?? ADULT_MODE;

			if (mMode.Equals(ADULT_MODE))
			{
				// Smooth-scrolls to the last page, which in adult mode is the disclaimer.
				mSkip.Click += (sender, e) =>
				{
					mViewPager.SetCurrentItem(mFragments.Count - 1, true);
				};
			}
			else
			{
				// Child mode has no skip button and a differently coloured button bar.
				mSkip.Visibility = ViewStates.Invisible;
				buttonWrapper.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.childnavbarcolor)));
			}

			tabLayout.SetupWithViewPager(mViewPager);

			// Replaces the list created by the field initializer. Pages are added before the
			// adapter is built below.
			mFragments = new List<Fragment>();
			var steps = mMode.Equals(ADULT_MODE) ? IntroStep.GetIntroSteps() : IntroStep.GetChildIntroSteps();
			foreach (var step in steps)
			{
				mFragments.Add(IntroStepFragment.newInstance(step));
			}

			if (mMode.Equals(ADULT_MODE))
			{
				mFragments.Add(new DisclaimerFragment());
			}
			else
			{
				mFragments.Add(new ChildReadyActivity());
			}

			var viewpagerAdapter = new IntroStepAdapter(SupportFragmentManager, mFragments);

			mViewPager.AddOnPageChangeListener(this);
			mViewPager.Adapter = viewpagerAdapter;
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{

		}

		public void OnPageScrollStateChanged(int state)
		{

		}

		public void OnPageSelected(int position)
		{
			if (mMode.Equals(ADULT_MODE))
			{

				// With four steps plus the disclaimer there are five pages, so position 4 hides
				// the skip button and positions 0 to 3 show it.
				if (position == mFragments.Count - 1)
				{
					mSkip.Visibility = ViewStates.Invisible;
				}
				else
				{
					mSkip.Visibility = ViewStates.Visible;
				}
			}

		}
	}

	/// <summary>
	/// Serves the activity's page list by position. It keeps a reference to that list rather than a
	/// copy.
	/// </summary>
	internal class IntroStepAdapter : FragmentPagerAdapter
	{
		List<Fragment> mFragments = new List<Fragment>();

		public IntroStepAdapter(Android.Support.V4.App.FragmentManager fm, List<Fragment> fragments) : base(fm)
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
