/*
 * Extends TabLayout with two helpers that reach into its child views. One walks the tab strip and
 * sets a typeface on every TextView inside each tab. The other replaces a tab's view with one
 * inflated from the tab layout, showing an icon and the tab's current text. Both act only on tabs
 * that already exist, so they are meant to be called after the tabs are added.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
    public class CustomTabLayout : TabLayout
    {
        public CustomTabLayout(Context context) : base(context)
        {
        }

        public CustomTabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void UpdateFont(Typeface tf)
        {
            // The first child is treated as the strip holding one view group per tab. Only direct
            // children of each tab are checked, so a TextView nested deeper keeps its font.
            var vg = (ViewGroup)GetChildAt(0);
            var tabsCount = vg.ChildCount;
            for (var j = 0; j < tabsCount; j++)
            {
                var vgTab = (ViewGroup)vg.GetChildAt(j);
                var tabChildsCount = vgTab.ChildCount;
                for (var i = 0; i < tabChildsCount; i++)
                {
                    var tabViewChild = vgTab.GetChildAt(i);
                    if (tabViewChild is TextView)
                    {
                        ((TextView)tabViewChild).SetTypeface(tf, TypefaceStyle.Normal);
                    }
                }
            }
        }

        public void SetDrawableOnTab(Drawable drawable, int tabIndex)
        {
            var tab = GetTabAt(tabIndex);
            // GetTabAt gives null for an index with no tab, and then nothing changes.
            if (tab != null)
            {
                View tabView = LayoutInflater.From(Context).Inflate(Resource.Layout.tab, null);
                var iv_image = tabView.FindViewById<ImageView>(Resource.Id.image);
                var tv_text = tabView.FindViewById<TextView>(Resource.Id.text);

                iv_image.SetImageDrawable(drawable);
                iv_image.Visibility = ViewStates.Visible;

                // The label is copied once here, when the custom view is built.
                tv_text.Text = tab.Text;

                tab.SetCustomView(tabView);
            }
            
        }
    }
}
