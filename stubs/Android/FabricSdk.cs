// Stand-in of the Fabric SDK binding (FabricSdk) for the ValtaNex app on the plain device (not the real SDK).
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace FabricSdk
{
    [Register("io/fabric/sdk/android/Fabric", DoNotGenerateAcw = true)]
    public class Fabric : Java.Lang.Object
    {
        Fabric()
        {
        }

        public static Fabric Instance { get; } = new Fabric();

        public bool Debug { get; set; }

        // What the app asked of Fabric, for the log.
        internal IList<string> Calls { get; } = new List<string>();

        public void Initialize(Context context)
        {
            Calls.Add("Initialize(" + context?.GetType().Name + ", debug=" + Debug + ")");
        }
    }
}
