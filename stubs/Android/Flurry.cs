// Stand-in of the Flurry Analytics binding (Flurry.Analytics) for the ValtaNex app on the plain device (not the real SDK).
using Android.Content;
using Android.Runtime;

namespace Flurry.Analytics
{
    [Register("com/flurry/android/FlurryAgent", DoNotGenerateAcw = true)]
    public sealed class FlurryAgent : Java.Lang.Object
    {
        FlurryAgent()
        {
        }

        public static void Init(Context context, string apiKey)
        {
        }
    }
}
