// Stand-in of the Calligraphy font library binding (Calligraphy) for the ValtaNex app on the plain device (not the real SDK).
using Android.Content;
using Android.Runtime;

namespace Calligraphy
{
    [Register("uk/co/chrisjenx/calligraphy/CalligraphyConfig", DoNotGenerateAcw = true)]
    public class CalligraphyConfig : Java.Lang.Object
    {
        CalligraphyConfig(Builder builder)
        {
        }

        public static void InitDefault(CalligraphyConfig calligraphyConfig)
        {
        }

        [Register("uk/co/chrisjenx/calligraphy/CalligraphyConfig$Builder", DoNotGenerateAcw = true)]
        public class Builder : Java.Lang.Object
        {
            public Builder SetDefaultFontPath(string defaultFontAssetPath)
            {
                return this;
            }

            public Builder SetFontAttrId(int fontAssetAttrId)
            {
                return this;
            }

            public CalligraphyConfig Build() => new CalligraphyConfig(this);
        }
    }

    [Register("uk/co/chrisjenx/calligraphy/CalligraphyContextWrapper", DoNotGenerateAcw = true)]
    public static class CalligraphyContextWrapper
    {
        // The fonts are not drawn on the plain device, so the activity keeps its own context.
        public static Context Wrap(Context @base) => @base;
    }
}
