// Stand-in of Android.Locations (the GPS provider fed by the device's gps command) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
    }

    [Register("android/location/Location", DoNotGenerateAcw = true)]
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    [Register("android/location/LocationManager", DoNotGenerateAcw = true)]
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        internal static readonly LocationManager Instance = new LocationManager();

        readonly List<Tuple<string, ILocationListener>> listeners = new List<Tuple<string, ILocationListener>>();

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            // minTime and minDistance are ignored, so Report passes every fix to each listener of
            // the provider, whereas Android throttles updates by them.
            listeners.Add(Tuple.Create(provider, listener));
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            listeners.RemoveAll(l => l.Item2 == listener);
        }

        internal void RemoveAll()
        {
            listeners.Clear();
        }

        // A fix from the device (the gps command).
        internal void Report(double latitude, double longitude)
        {
            var location = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude };
            foreach (var l in listeners.ToArray())
            {
                if (l.Item1 == GpsProvider)
                {
                    l.Item2.OnLocationChanged(location);
                }
            }
        }
    }
}
