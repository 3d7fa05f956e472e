/*
 * Shows the More menu and returns the user's choice to the activity that started it. Each item
 * finishes with Result.Ok and an ITEM_SELECTED extra holding a MainActivity.MainFragments value as
 * an int. The back button finishes with Result.Canceled. Profile is returned this way only after
 * login; otherwise the user choice screen is started and this activity stays open. An analytics
 * event is recorded when the screen is created.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Label = "@string/app_name", WindowSoftInputMode = SoftInput.AdjustPan)]
    public class MoreActivity : BaseActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MixPanelClient.Instance.Track(MixPanelClient.OPENED_MORE);
            SetContentView(Resource.Layout.activity_more);
            
            // The status bar colour can only be set from API 21 (Lollipop), so older devices keep
            // the default colour.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.SetStatusBarColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bluebg_blue)));
            }

            TextView learnItem = FindViewById<TextView>(Resource.Id.more_lexikon);
            TextView profileItem = FindViewById<TextView>(Resource.Id.more_profile);
            TextView rulesItem = FindViewById<TextView>(Resource.Id.more_rules);
            TextView poisonItem = FindViewById<TextView>(Resource.Id.more_lose_poison);
            ImageView goBackButton = FindViewById<ImageView>(Resource.Id.moreBackBtn);

            learnItem.Click += (sender, e) =>
            {
                ItemSelected(MainActivity.MainFragments.LEKSIKON);
            };

            rulesItem.Click += (sender, e) =>
            {
                ItemSelected(MainActivity.MainFragments.RULES);
            };

            profileItem.Click += (sender, e) =>
            {
                if (Helpers.Settings.DidLogIn)
                {
                    ItemSelected(MainActivity.MainFragments.PROFILE);
                }
                else
                {
                    Intent intent = new Intent(this, typeof(UserChoiceActivity));
                    StartActivity(intent);
                }
            };

            poisonItem.Click += (sender, e) =>
            {
                ItemSelected(MainActivity.MainFragments.POISON);
            };

            goBackButton.Click += (sender, e) =>
            {
                // An empty intent goes with Canceled, so the result carries no ITEM_SELECTED
                // extra.
                Intent intent = new Intent();
                SetResult(Result.Canceled, intent);

                Finish();
            };
        }

        /// <summary>
        /// The enum is stored as its int value, which an Intent extra can hold; whoever reads it
        /// must cast it back to MainFragments.
        /// </summary>
        void ItemSelected(MainActivity.MainFragments item_selected)
        {
            Intent intent = new Intent();
            intent.PutExtra("ITEM_SELECTED", (int)item_selected);
            SetResult(Result.Ok, intent);

            Finish();
        }
    }
}
