// Stand-in of Android.Resource (the framework's own resource ids) for the ValtaNex app on the plain device (not the real SDK).
namespace Android
{
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Home = 16908332;
        }

        public sealed partial class Animation
        {
            public const int FadeIn = 17432576;
            public const int FadeOut = 17432577;
        }
    }
}
