// Stand-in of Android.OS for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Base = 1,
        IceCreamSandwich = 14,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        JellyBeanMr2 = 18,
        Kitkat = 19,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at P (28) in this stub, unlike Android, where SdkInt is the API level of the
            /// device the app runs on.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public interface IParcelable : IJavaObject
    {
    }

    public interface IBinder : IJavaObject
    {
    }

    [Register("android/os/Bundle", DoNotGenerateAcw = true)]
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public bool IsEmpty => values.Count == 0;

        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutParcelable(string key, IParcelable value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue) => values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public Java.Lang.Object GetParcelable(string key) => values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
    }

    public static class Environment
    {
        public static string DirectoryPictures => "Pictures";
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(Device.ExternalStoragePath, type));
        }
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
        Full = 26,
    }
}
