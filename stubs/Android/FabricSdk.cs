// Stand-in of the Fabric SDK binding (FabricSdk) for the ValtaNex app on the plain device (not the real SDK).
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

        public void Initialize(Context context)
        {
        }
    }
}
