// Stand-in of Google Play services Maps (Android.Gms.Maps, Android.Gms.Maps.Model) for the ValtaNex app on the plain device (not the real SDK).
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
    [Register("com/google/android/gms/maps/MapFragment", DoNotGenerateAcw = true)]
    public class MapFragment : Android.App.Fragment
    {
        readonly List<IOnMapReadyCallback> callbacks = new List<IOnMapReadyCallback>();
        GoogleMap map;

        public MapFragment()
        {
        }

        public static MapFragment NewInstance(GoogleMapOptions options)
        {
            var fragment = new MapFragment();
            fragment.map = new GoogleMap(options);
            return fragment;
        }

        // Like the real map: the callbacks run on the UI loop once the map's view exists.
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            callbacks.Add(callback);
            if (View != null)
            {
                DeliverMap();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (map == null)
            {
                map = new GoogleMap(new GoogleMapOptions());
            }
            DeliverMap();
            // This view draws no map and only holds the map object, whereas the Play services view
            // renders the map itself.
            return new MapView(Activity, map);
        }

        void DeliverMap()
        {
            Android.App.Device.Post(() =>
            {
                if (View == null)
                {
                    return;
                }
                var ready = callbacks.ToArray();
                callbacks.Clear();
                foreach (var callback in ready)
                {
                    callback.OnMapReady(map);
                }
            });
        }
    }

    [Register("com/google/android/gms/maps/MapView", DoNotGenerateAcw = true)]
    sealed class MapView : FrameLayout
    {
        internal MapView(Context context, GoogleMap map) : base(context)
        {
            Map = map;
        }

        internal GoogleMap Map { get; }
    }

    [Register("com/google/android/gms/maps/GoogleMapOptions", DoNotGenerateAcw = true)]
    public sealed class GoogleMapOptions : Java.Lang.Object
    {
        /// <summary>
        /// Every option setter here ignores its value and returns the same object, and GoogleMap
        /// ignores the options it gets; in Play services each setter stores a setting that the new
        /// map applies.
        /// </summary>
        public GoogleMapOptions InvokeCamera(CameraPosition camera)
        {
            return this;
        }

        public GoogleMapOptions InvokeScrollGesturesEnabled(bool enabled)
        {
            return this;
        }

        public GoogleMapOptions InvokeZoomGesturesEnabled(bool enabled)
        {
            return this;
        }

        public GoogleMapOptions InvokeRotateGesturesEnabled(bool enabled)
        {
            return this;
        }

        public GoogleMapOptions InvokeTiltGesturesEnabled(bool enabled)
        {
            return this;
        }
    }

    [Register("com/google/android/gms/maps/GoogleMap", DoNotGenerateAcw = true)]
    public sealed class GoogleMap : Java.Lang.Object
    {
        readonly List<Marker> markers = new List<Marker>();

        internal GoogleMap(GoogleMapOptions options)
        {
        }

        internal IList<Marker> Markers => markers;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            markers.Add(marker);
            return marker;
        }
    }

    [Register("com/google/android/gms/maps/OnMapReadyCallback", DoNotGenerateAcw = true)]
    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }
}

namespace Android.Gms.Maps.Model
{
    [Register("com/google/android/gms/maps/model/LatLng", DoNotGenerateAcw = true)]
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = System.Math.Max(-90.0, System.Math.Min(90.0, latitude));
            Longitude = longitude >= -180.0 && longitude < 180.0 ? longitude : ((longitude - 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => "lat/lng: (" + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
    }

    [Register("com/google/android/gms/maps/model/CameraPosition", DoNotGenerateAcw = true)]
    public sealed class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Only the null check is kept here; the Play services CameraPosition stores target, zoom,
        /// tilt and bearing as public fields.
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            _ = target ?? throw new Java.Lang.NullPointerException("null camera target");
        }
    }

    [Register("com/google/android/gms/maps/model/MarkerOptions", DoNotGenerateAcw = true)]
    public sealed class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position { get; private set; }

        internal BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }
    }

    [Register("com/google/android/gms/maps/model/Marker", DoNotGenerateAcw = true)]
    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions options)
        {
            Position = options.Position;
            Icon = options.Icon;
        }

        internal LatLng Position { get; }

        internal BitmapDescriptor Icon { get; }
    }

    [Register("com/google/android/gms/maps/model/BitmapDescriptor", DoNotGenerateAcw = true)]
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; }
    }

    [Register("com/google/android/gms/maps/model/BitmapDescriptorFactory", DoNotGenerateAcw = true)]
    public sealed class BitmapDescriptorFactory : Java.Lang.Object
    {
        BitmapDescriptorFactory()
        {
        }

        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId);
    }
}
