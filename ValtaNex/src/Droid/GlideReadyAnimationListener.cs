using Android.Content;
using Android.Views;
using Android.Views.Animations;
using Java.Lang;

namespace ValtaNex.Droid
{
    /// <summary>
    /// Glide request listener that plays a given animation on a view once the image resource is
    /// ready.
    /// </summary>
    public class GlideReadyAnimationListener : Java.Lang.Object, Com.Bumptech.Glide.Request.IRequestListener
    {
        Context mContext;
        View mView;
        int mAnimation;

        public GlideReadyAnimationListener(Context context, View view, int animation)
        {
            mView = view;
            mContext = context;
            mAnimation = animation;
        }

        /// <summary>
        /// Returning false leaves the failure to Glide's normal handling on the target.
        /// </summary>
        public bool OnException(Exception p0, Java.Lang.Object p1, Com.Bumptech.Glide.Request.Target.ITarget p2, bool p3)
        {
            return false;
        }

        /// <summary>
        /// Returning false lets Glide still set the resource on its target; the animation only runs
        /// alongside it.
        /// </summary>
        public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, Com.Bumptech.Glide.Request.Target.ITarget p2, bool p3, bool p4)
        {
            mView.StartAnimation(
                AnimationUtils.LoadAnimation(mContext, mAnimation));

            return false;
        }

     
    }
}
