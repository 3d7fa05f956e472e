/*
 * Shows a user profile read from the local database: the name, the avatar and a tab pager of
 * bookmarks, sanked items and badges. On resume it subscribes to database updates, draws the
 * stored user and asks Datalayer for the user. Whenever a UserInfo update arrives, Refresh reads
 * the user from the database again and redraws the name and avatar. The subscription is removed on
 * pause, so updates only redraw a page that is in the foreground.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ValtaNex.Helpers;
using ValtaNex;
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Content.Res;

namespace ValtaNex.Droid
{
	public class ProfileFragment : BaseNavigationFragment
	{
		/// <summary>
		/// Host activity seen as MainCallback, set in OnAttach and used to push the settings page.
		/// </summary>
		MainCallback mCallback;

		TextView mName;
		ImageView mImage;

		 ViewPager mViewPagerContent;
        GenericFragmentPagerAdapter mAdapterContent;
        CustomTabLayout mTabLayoutContent;
		
		UserInfo mUserInfo;
		
		/// <summary>
		/// Ignores null event data and updates of other types, so unrelated database writes don't
		/// redraw the page.
		/// </summary>
		async void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			if (e == null || !e.WasTypeUpdated<UserInfo>()) return;
			await Refresh();
		}
		
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Clearing first drops items already in the menu, so only the profile menu is shown.
			menu.Clear();
			inflater.Inflate(Resource.Menu.ProfileFragmentMenu, menu);
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			// The cast throws if the hosting activity does not implement MainCallback.
			mCallback = (MainCallback)Activity;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;
			if (id == Resource.Id.action_edit_profile)
			{
				// The edit action pushes ProfileSettingsFragment onto the host's fragment stack.
				mCallback.AddFragmentToStack(new ProfileSettingsFragment());
                return false;
			}
		    
			return false;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            // Needed for the framework to call OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;

			MixPanelClient.Instance.Track(MixPanelClient.OPENED_PROFILE);

		}
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.ProfileFragmentLayout, container, false);
			
			mName = view.FindViewById<TextView>(Resource.Id.textViewName);

			mImage = view.FindViewById<ImageView>(Resource.Id.imageViewProfileImage);
			// Placeholder until Refresh loads the avatar; a tap opens the full image only when the
			// user has one.
			mImage.SetImageResource(Resource.Drawable.ic_profil_sit);
			mImage.Click += (sender, args) =>
            {
                if (Utils.HasProfileImage(mUserInfo))
                {
                    new ImageDialog(Context, mUserInfo.Data.Avatar).Show();
                }
            };

            mViewPagerContent = view.FindViewById<ViewPager>(Resource.Id.ViewPagerContent);
            mTabLayoutContent = view.FindViewById<CustomTabLayout>(Resource.Id.TabLayoutContent);
    
            // The tabs are bound before setContentTabs sets the adapter, and they follow the
            // adapter set there.
            mTabLayoutContent.SetupWithViewPager(mViewPagerContent);
            setContentTabs();
    
    
			return view;
		}
		
		public override async void OnResume()
		{
			base.OnResume();
			// Added here and removed in OnPause, so the handler is attached once for each period
			// in the foreground.
			Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
			try
			{
				// The stored user is drawn first. The result of the Datalayer call is not used
				// here, so after it the page changes only through a UserInfo update reaching the
				// handler. Exceptions other than DatalayerException are dropped.
				await Refresh();
				await Datalayer.Instance.GetUser();
			}
			catch (Datalayer.DatalayerException ex) {
				Utils.handleInUi(ex, Activity);
			}
			catch (System.Exception)
			{
			}
		}
		
		public override void OnPause()
		{
			base.OnPause();
			Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
		}

		public async Task Refresh()
		{
			// With no stored user, the name and avatar keep their current values.
			mUserInfo = await Database.Instance.GetUser();
			if (mUserInfo != null)
			{
				mName.Text = mUserInfo.Data.Name;
				await Utils.LoadRemoteImageUrl(mImage, Context, mUserInfo.Data.Avatar, ContextCompat.GetDrawable(Context, Resource.Drawable.ic_profil_sit));
			}
		}

        private GenericPagerFragment DummyFragment(string title)
        {
            return new ContentPagerFragment(new List<IContentBlock>(), title);
        }

        private void setContentTabs()
        {
            var bookmarksFragment = new BookmarkListFragment(Resources.GetString(Resource.String.text_key_bookmarks));
            var badgesFragment = new BadgeListFragment(Resources.GetString(Resource.String.text_key_badges));
            var sankedItemsFragment = new SankedItemListFragment(Resources.GetString(Resource.String.text_key_sanked_items));
            
            // The list order, not the creation order, sets the tabs: 0 bookmarks, 1 sanked items,
            // 2 badges, matching the icons below.
            var fragments_content = new List<GenericPagerFragment>() { bookmarksFragment, sankedItemsFragment, badgesFragment };
            mAdapterContent = new GenericFragmentPagerAdapter(ChildFragmentManager, fragments_content);
            mViewPagerContent.Adapter = mAdapterContent;

            mTabLayoutContent.UpdateFont(Typeface.CreateFromAsset(Context.Assets, "Fonts/BrandonText-Bold.otf"));
            mTabLayoutContent.SetDrawableOnTab(ContextCompat.GetDrawable(Context, Resource.Drawable.icon_bookmarked), 0);
            mTabLayoutContent.SetDrawableOnTab(ContextCompat.GetDrawable(Context, Resource.Drawable.ic_zutaten), 1);
            mTabLayoutContent.SetDrawableOnTab(ContextCompat.GetDrawable(Context, Resource.Drawable.icon_badges), 2);
        }
		
		/// <summary>
		/// A DatalayerException is reported in the UI; any other failure is only written to the
		/// console.
		/// </summary>
		async Task RemoveSankedItem(UserInfo.UserInfoData.SankedItem sankedItem)
		{
			try {
				await Datalayer.Instance.DeleteSankedItem(sankedItem);
			}
			catch (Datalayer.DatalayerException ex) {
				Utils.handleInUi(ex, Activity);
			}
			catch (System.Exception ex)
			{
				System.Console.WriteLine($"Error when deleting sanked item: {ex}");
			}
		}
		
		public override string GetFragmentTitle(Context c)
		{
			return c.GetString(Resource.String.text_profile);
		}
	}
}
