/*
 * Runs the app's main screen: fragments are shown inside one content frame, chosen from the footer
 * buttons, the toolbar menu or the item returned by MoreActivity. GoToFragment picks the frame
 * background and a root fragment. ClearStackWithFragment empties the back stack and adds that
 * fragment, while AddFragmentToStack pushes deeper fragments on top. mFragments mirrors the
 * fragment manager's back stack so that FragmentChanged can set the Up arrow, title and colors
 * from its last entry. While the activity is resumed, GPS updates are copied into
 * Utils.CurrentLocation.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Widget;
using Android.Locations;
using Android.Animation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.Animations;
using Android.Support.V7.Widget;

namespace ValtaNex.Droid
{


    [Activity(Label = "@string/app_name", WindowSoftInputMode = Android.Views.SoftInput.AdjustPan, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : BaseActivity, MainCallback, ILocationListener
    {
        #region private vars
        /// <summary>
        /// Request code for MoreActivity; OnActivityResult acts only on results carrying this code.
        /// </summary>
        private readonly int MORE_RESULT_CODE = 1;
        /// <summary>
        /// Every transaction is pushed under this one back-stack name, so an inclusive pop by this
        /// name removes all of them at once.
        /// </summary>
        private readonly string mStackName = "STACK";
        /// <summary>
        /// Kept in the same order as the back stack, with the visible fragment last; the count
        /// decides the Up arrow, root colors and whether Back closes the activity.
        /// </summary>
        private List<BaseNavigationFragment> mFragments = new List<BaseNavigationFragment>();
        /// <summary>
        /// Static so MyToolbarAnimator, which holds no reference to the activity, can recolor the
        /// toolbar.
        /// </summary>
        private static Android.Support.V7.Widget.Toolbar mToolbar;
        private Android.Support.V4.App.FragmentManager mFragmentManager;
        private FrameLayout mContent;
        private LocationManager mLocationManager;
        ImageView homeIcon, rawmaterialsIcon, recipesIcon;
        #endregion

        // Fragment identifiers used for navigating between the main fragments
        public enum MainFragments : int
        {
            /// <summary>
            /// Values count up from 0 in declaration order, and OnActivityResult casts
            /// MoreActivity's integer result to this enum, so reordering changes which fragment a
            /// returned number opens.
            /// </summary>
            HOME,
            SANK,
            INGREDIENTS,
            RECIPES,
            LEKSIKON,
            PROFILE,
            RULES,
            POISON

        }

        Animation mCompassAnimation;

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        protected async override void OnCreate(Bundle savedInstanceState)
        {
            // The fragments keep their models in fields and mFragments cannot be restored, so the
            // saved state is not handed on: the system restores no fragment, and the activity
            // starts again at the home fragment.
            base.OnCreate(null);
            SetContentView(Resource.Layout.activity_main);
            mToolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolBar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back);
            // Hidden until FragmentChanged finds more than one fragment to pop.
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            mContent = FindViewById<FrameLayout>(Resource.Id.contentFrame);

            // image buttons in the footer
            FrameLayout compass = FindViewById<FrameLayout>(Resource.Id.compass);
            ImageView compassBackground = FindViewById<ImageView>(Resource.Id.compassbackground);
            LinearLayout home = FindViewById<LinearLayout>(Resource.Id.footerHome);
            homeIcon = FindViewById<ImageView>(Resource.Id.footerHomeIcon);
            LinearLayout rawmaterials = FindViewById<LinearLayout>(Resource.Id.footerIngredients);
            rawmaterialsIcon = FindViewById<ImageView>(Resource.Id.footerIngredientsIcon);
            LinearLayout sank = FindViewById<LinearLayout>(Resource.Id.footerSank);
            LinearLayout recipes = FindViewById<LinearLayout>(Resource.Id.footerRecipes);
            recipesIcon = FindViewById<ImageView>(Resource.Id.footerRecipesIcon);
            LinearLayout more = FindViewById<LinearLayout>(Resource.Id.footerMore);

            
            mFragmentManager = this.SupportFragmentManager;
            // OnCreate is async void, so it returns to the system at this await; the click
            // handlers below and the initial home fragment are attached only once the user has
            // been read.
            MixPanelClient.Instance.AddUser(await Database.Instance.GetUser());

            mCompassAnimation = AnimationUtils.LoadAnimation(this, Resource.Animation.compassrotation);

            // The compass and the footer's Sank button both open the same places fragment.
            compass.Click += (object sender, System.EventArgs e) =>
            {
                GoToFragment(MainFragments.SANK);
            };

            home.Click += (object sender, System.EventArgs e) =>
            {
                GoToFragment(MainFragments.HOME);
            };

            rawmaterials.Click += (object sender, System.EventArgs e) =>
            {
                GoToFragment(MainFragments.INGREDIENTS);
            };

            sank.Click += (object sender, System.EventArgs e) =>
            {
                GoToFragment(MainFragments.SANK);
            };

            recipes.Click += (object sender, System.EventArgs e) =>
            {
                GoToFragment(MainFragments.RECIPES);
            };

            more.Click += (object sender, System.EventArgs e) =>
            {
                Android.Content.Intent intent = new Android.Content.Intent(this, typeof(MoreActivity));
                // The chosen item comes back through OnActivityResult under MORE_RESULT_CODE.
                this.StartActivityForResult(intent, MORE_RESULT_CODE);
            };

            // load home fragment on start
            GoToFragment(MainFragments.HOME);

        }

        protected override async void OnResume()
        {
            base.OnResume();
            mLocationManager = (LocationManager)GetSystemService(Android.Content.Context.LocationService);
            // Asks the GPS provider for updates at most about every 10000 ms and after moving at
            // least 10 metres; OnPause removes them again, so updates arrive only while the screen
            // is in front.
            mLocationManager.RequestLocationUpdates(LocationManager.GpsProvider, 10000, 10, this);
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Guards the case where the pause comes before OnResume has fetched the manager.
            if (mLocationManager != null)
            {
                mLocationManager.RemoveUpdates(this);
            }
        }

        /// <summary>
        /// Enables fragment navigation inside the mContent frame, stacking fragments ontop of each other.
        /// </summary>
        /// <param name="fragment"></param>
        public void AddFragmentToStack(BaseNavigationFragment fragment)
        {
            // Add stacks the new fragment over the current one instead of replacing it; the first
            // two animations run on push and the last two when it is popped.
            mFragmentManager.BeginTransaction()
                            .SetCustomAnimations(Resource.Animation.slide_fragment_in, Resource.Animation.slide_fragment_out, Resource.Animation.slide_fragment_out, Resource.Animation.slide_fragment_in)
                            .Add(Resource.Id.contentFrame, fragment)
                            .AddToBackStack(mStackName)
                            .Commit();
            // The list is updated right away even though Commit runs later, so FragmentChanged
            // sees the new fragment at once.
            mFragments.Add(fragment);
            FragmentChanged();
        }

        public void ClearStackWithFragment(BaseNavigationFragment fragment)
        {
            // don't load same fragment twice
            if (mFragments.Count == 1 && fragment.GetType().Name.Equals(mFragments[0].GetType().Name) && fragment.GetFragmentTitle(this).Equals(mFragments[0].GetFragmentTitle(this)))
            {
                return;
            }

            // The flag is raised only for the pop below; PopBackStackImmediate runs synchronously,
            // so it can be lowered right after.
            Utils.DisableFragmentAnimations = true;
            // Inclusive pop of mStackName removes every entry, because each one was added under
            // that name.
            mFragmentManager.PopBackStackImmediate(mStackName, Android.Support.V4.App.FragmentManager.PopBackStackInclusive);
            Utils.DisableFragmentAnimations = false;

            mFragments.Clear();
            SetToolbarColor();
            SetStatusBarColor();

            // Unlike AddFragmentToStack no custom animations are set, so switching between main
            // sections happens without a slide.
            mFragmentManager.BeginTransaction()
                            .Add(Resource.Id.contentFrame, fragment)
                            .AddToBackStack(mStackName)
                            .Commit();
            mFragments.Add(fragment);

            FragmentChanged();
        }

        private void PopFragmentFromStack()
        {
            // PopBackStack is asynchronous, so FragmentChanged reads the new top from mFragments
            // rather than from the fragment manager.
            mFragmentManager.PopBackStack();
            // If the list is empty, RemoveAt(-1) throws. OnBackPressed only calls this when more
            // than one fragment is present, and the Up arrow is hidden at the root.
            mFragments.RemoveAt(mFragments.Count - 1);
            FragmentChanged();
        }

        /// <summary>
        /// All the callbacks from fragment navigation
        /// </summary>
        private void FragmentChanged()
        {
            // InvalidateOptionsMenu makes the system rebuild the toolbar menu through
            // OnCreateOptionsMenu. The title is taken from the last list entry, and the list is
            // never empty when this runs, because each caller has just added a fragment or left at
            // least one.
            ToggleBackButton();
            InvalidateOptionsMenu();
            SetToolbarTitle(mFragments[mFragments.Count - 1].GetFragmentTitle(this));

            // Only at the root do the toolbar and status bar animate back to the default colors;
            // at deeper levels they keep the last color set.
            if (mFragments.Count == 1)
            {
                SetStatusBarColor();
                SetToolbarColor();
            }
        }


        /// <summary>
        /// Shows back button in toolbar if more than one fragment is put on the stack.
        /// </summary>
        void ToggleBackButton()
        {
            // With one fragment there is nothing to go back to inside the activity, so the Up
            // arrow is hidden and Back finishes the activity instead.
            if (mFragments.Count > 1)
            {
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            else
            {
                SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            }
        }


        /// <summary>
        /// Override for inflating menu
        /// </summary>
        /// <param name="menu"> The menu to inflate</param>
        /// <returns>True</returns>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The same menu is used for every fragment; toolbar_item_main is handled in
            // OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.toolbar_menu, menu);
            return true;
        }


        /// <summary>
        /// Override for the back button, navigating one step back in stack, or closing the app if at bottom of stack
        /// </summary>
        public override void OnBackPressed()
        {
            // One fragment is the root, so Back leaves the activity instead of popping down to an
            // empty frame.
            if (mFragments.Count > 1)
            {
                PopFragmentFromStack();
            }
            else
            {
                Finish();
            }
        }

        /// <summary>
        /// Override for toolbar menu click events
        /// </summary>
        /// <param name="item">The menu item clicked</param>
        /// <returns></returns>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The Up arrow is visible only when more than one fragment is stacked, which keeps
                // this pop from running at the root.
                case Android.Resource.Id.Home:
                    PopFragmentFromStack();
                    break;
                case Resource.Id.toolbar_item_main:
                    // A logged-in user opens the profile fragment; otherwise ChooseAppActivity is
                    // started on top of this activity.
                    if (ValtaNex.Helpers.Settings.DidLogIn)
                    {
                        GoToFragment(MainFragments.PROFILE);
                    }
                    else
                    {
                        var loginIntent = new Android.Content.Intent(this, typeof(ChooseAppActivity));
                        StartActivity(loginIntent);
                    }
                    break;
            }

            // Returns false even for handled items.
            return false;
        }

        /// <summary>
        /// Sets the title shown in the toolbar
        /// </summary>
        /// <param name="title">The title</param>
        public void SetToolbarTitle(string title)
        {
            // A null title leaves the previous text in the toolbar.
            if (title != null)
            {
                TextView tv = (TextView)mToolbar.FindViewById(Resource.Id.toolbarTextViewId);
                tv.Text = title;
            }
        }


        /// <summary>
        /// Animates the color of the toolbar and sets to 'standard'
        /// </summary>
        public void SetToolbarColor()
        {
            // Default toolbar color; paired with sankedarkblue for the status bar in
            // SetStatusBarColor().
            SetToolbarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.sankeblue)));
        }

        /// <summary>
        /// Animates the color of the toolbar to whatever given color
        /// </summary>
        /// <param name="color">The color</param>
        public void SetToolbarColor(Android.Graphics.Color color)
        {
            // Precondition: the toolbar's background must be a ColorDrawable, or this cast throws.
            // The animation starts from the color currently shown, so a change partway through
            // continues from the visible color.
            Android.Graphics.Color fromColor = ((ColorDrawable)mToolbar.Background).Color;

            // ArgbEvaluator blends each channel between the two packed ints, and MyToolbarAnimator
            // applies every step. The duration is the fragment slide duration, so the color shift
            // lasts as long as the slide.
            ValueAnimator animation = ValueAnimator.OfObject(new ArgbEvaluator(), (int)fromColor, (int)color);
            animation.AddUpdateListener(new MyToolbarAnimator());
            animation.SetDuration(Resources.GetInteger(Resource.Integer.slide_fragment_duration));
            animation.Start();
        }

        /// <summary>
        /// Animates the color of the statusbar to 'standard'
        /// </summary>
        public void SetStatusBarColor()
        {
            SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.sankedarkblue)));
        }

        /// <summary>
        /// Animates the color of the statusbar
        /// </summary>
        /// <param name="color">The color</param>
        public void SetStatusBarColor(Android.Graphics.Color color)
        {
            // Window.StatusBarColor only exists from Lollipop on, so older devices keep their
            // status bar color unchanged.
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                return;
            }
            // Starts from the window's current status bar color; MyStatusbarAnimator writes each
            // blended step back to that window.
            ValueAnimator animation = ValueAnimator.OfObject(new ArgbEvaluator(), this.Window.StatusBarColor, (int)color);
            animation.AddUpdateListener(new MyStatusbarAnimator(this.Window));
            animation.SetDuration(Resources.GetInteger(Resource.Integer.slide_fragment_duration));
            animation.Start();
        }

        /// <summary>
        /// Method for changing between the main fragments in stack - clears stack first.
        /// </summary>
        /// <param name="identifier">The fragment identifier</param>
        async public void GoToFragment(MainFragments identifier)
        {
            // The frame background is set before the stack is cleared. The home and Sank sections
            // use the dark blue, every other section the lighter blue. An identifier outside the
            // enum matches no case, leaves the stack as it is, and only resets the footer icons.
            switch (identifier)
            {
                case MainFragments.HOME:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankedarkblue)));
                    ClearStackWithFragment(new HomeFragment());
                    break;
                case MainFragments.SANK:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankedarkblue)));
                    ClearStackWithFragment(new SankPlacesFragment());
                    break;
                case MainFragments.INGREDIENTS:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankeblue)));
                    ClearStackWithFragment(IndexViewFragment.newInstance(IndexViewFragment.Type.INGREDIENTS));
                    break;
                case MainFragments.RECIPES:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankeblue)));
                    ClearStackWithFragment(IndexViewFragment.newInstance(IndexViewFragment.Type.RECIPES));
                    break;
                case MainFragments.LEKSIKON:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankeblue)));
                    ClearStackWithFragment(IndexViewFragment.newInstance(IndexViewFragment.Type.LEKSIKON));
                    break;
                case MainFragments.PROFILE:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankeblue)));
                    ClearStackWithFragment(new ProfileFragment());
                    break;
                case MainFragments.RULES:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankeblue)));
                    ClearStackWithFragment(new RulesFragment());
                    break;
                case MainFragments.POISON:
                    mContent.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.sankeblue)));
                    ClearStackWithFragment(new PoisonInfoFragment());
                    break;
            }
            // Runs for every identifier, including the case where ClearStackWithFragment returned
            // early.
            UpdateMenuIcon(identifier);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Canceled results and other request codes are ignored.
            if (resultCode == Result.Ok && requestCode == MORE_RESULT_CODE)
            {
                // The integer is cast straight to MainFragments, e.g. 3 opens RECIPES; a missing
                // extra gives 0, which is HOME.
                GoToFragment((MainFragments)data.GetIntExtra("ITEM_SELECTED", 0));
            }
        }

        protected void UpdateMenuIcon(MainFragments identifier)
        {
            // All three icons are first reset to their unselected images, so at most one shows as
            // selected. SANK and the sections reached through More leave all three unselected.
            homeIcon.SetImageResource(Resource.Drawable.home_d);
            rawmaterialsIcon.SetImageResource(Resource.Drawable.katalogen_d);
            recipesIcon.SetImageResource(Resource.Drawable.recept_d);
            switch (identifier)
            {
                case MainFragments.HOME:
                    homeIcon.SetImageResource(Resource.Drawable.home_selected);
                    break;

                case MainFragments.INGREDIENTS:
                    rawmaterialsIcon.SetImageResource(Resource.Drawable.katalogen_selected);
                    break;

                case MainFragments.SANK:
                    break;

                case MainFragments.RECIPES:
                    recipesIcon.SetImageResource(Resource.Drawable.recept_selected);
                    break;
            }

        }





        public void OnLocationChanged(Location location)
        {
            // Writes into the shared Utils.CurrentLocation that other code reads; only latitude
            // and longitude are copied.
            Utils.CurrentLocation.Latitude = location.Latitude;
            Utils.CurrentLocation.Longitude = location.Longitude;
        }

        public void OnProviderDisabled(string provider) { }
        public void OnProviderEnabled(string provider) { }
        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras) { }


        /// <summary>
        /// Derives from ValueAnimator but is used only as an update listener; it colors the toolbar
        /// through the static mToolbar.
        /// </summary>
        private class MyToolbarAnimator : ValueAnimator, ValueAnimator.IAnimatorUpdateListener
        {
            public void OnAnimationUpdate(ValueAnimator animator)
            {
                MainActivity.mToolbar.SetBackgroundColor(new Android.Graphics.Color((int)animator.AnimatedValue));
            }
        }

        /// <summary>
        /// Keeps the window passed in so each animation step can set that window's status bar
        /// color.
        /// </summary>
        private class MyStatusbarAnimator : ValueAnimator, ValueAnimator.IAnimatorUpdateListener
        {
            Window window;
            public MyStatusbarAnimator(Window w)
            {
                window = w;
            }
            public void OnAnimationUpdate(ValueAnimator animator)
            {
                window.SetStatusBarColor(new Android.Graphics.Color((int)animator.AnimatedValue));
            }
        }

        


    }

}
