/*
 * Base for fragments in the main screen's navigation stack. Each subclass must supply its toolbar
 * title, and when a shared flag turns animations off, leaving fragments use a plain fade-out.
 */
using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Support.V4.App;

namespace ValtaNex.Droid
{
    public abstract class BaseNavigationFragment : Fragment
    {
        public override Animation OnCreateAnimation(int transit, bool enter, int nextAnim)
        {
            // Only exit animations are swapped. Entering fragments always keep the animation the
            // transaction requested.
            if (!enter && Utils.DisableFragmentAnimations)
            {
                return AnimationUtils.LoadAnimation(this.Context, Resource.Animation.fade_out);
            }

            return base.OnCreateAnimation(transit, enter, nextAnim);
        }

        public abstract string GetFragmentTitle(Context context);
    }
}
