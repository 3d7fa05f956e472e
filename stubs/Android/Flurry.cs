// Stand-in of the Flurry Analytics binding (Flurry.Analytics) for the ValtaNex app on the plain device (not the real SDK).
using System.Collections.Generic;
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

        // What the app asked of Flurry, for the log.
        internal static IList<string> Calls { get; } = new List<string>();

        public static void Init(Context context, string apiKey)
        {
            Calls.Add("Init(" + context?.GetType().Name + ", " + apiKey + ")");
        }
    }
}
