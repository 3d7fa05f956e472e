// Stand-in of Android.Net, Android.Database and Android.Provider for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri", DoNotGenerateAcw = true)]
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new Java.Lang.NullPointerException("uriString"));

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + string.Join("/", Array.ConvertAll(file.AbsolutePath.Split('/'), System.Uri.EscapeDataString)));

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                int slash = text.IndexOf('/');
                return colon > 0 && (slash < 0 || colon < slash) ? text.Substring(0, colon) : null;
            }
        }

        System.Uri Absolute => Scheme != null && System.Uri.TryCreate(text, UriKind.Absolute, out var u) ? u : null;

        public string Path
        {
            get
            {
                if (Scheme == null)
                {
                    int q = text.IndexOfAny(new[] { '?', '#' });
                    return System.Uri.UnescapeDataString(q < 0 ? text : text.Substring(0, q));
                }
                var u = Absolute;
                return u == null ? null : System.Uri.UnescapeDataString(u.AbsolutePath);
            }
        }

        public override string ToString() => text;

        public override bool Equals(object obj) => obj is Uri u && u.text == text;

        public override int GetHashCode() => text.GetHashCode();
    }
}

namespace Android.Net
{
    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    [Register("android/net/NetworkInfo", DoNotGenerateAcw = true)]
    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, bool connected)
        {
            Type = type;
            IsConnected = connected;
        }

        public ConnectivityType Type { get; }

        public bool IsConnected { get; }
    }

    // The device is on a connected Wi-Fi network.
    [Register("android/net/ConnectivityManager", DoNotGenerateAcw = true)]
    public class ConnectivityManager : Java.Lang.Object
    {
        internal static readonly ConnectivityManager Instance = new ConnectivityManager();

        /// <summary>
        /// Android returns null when no network is active, but here a connected Wi-Fi network is
        /// reported on every call.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo => new NetworkInfo(ConnectivityType.Wifi, true);
    }
}

namespace Android.Database
{
    public interface ICursor : IJavaObject
    {
        int GetColumnIndexOrThrow(string columnName);
        bool MoveToFirst();
        string GetString(int columnIndex);
        void Close();
    }

    // A cursor over rows held in memory (what android.database.MatrixCursor is).
    [Register("android/database/MatrixCursor", DoNotGenerateAcw = true)]
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows = new List<object[]>();
        int position = -1;

        public MatrixCursor(string[] columnNames)
        {
            columns = columnNames;
        }

        public void AddRow(object[] columnValues)
        {
            // Rows of any length are accepted, unlike Android's MatrixCursor, which throws
            // IllegalArgumentException when the value count differs from the column count.
            rows.Add(columnValues);
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int i = Array.IndexOf(columns, columnName);
            if (i < 0)
            {
                throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
            }
            return i;
        }

        public bool MoveToFirst()
        {
            position = 0;
            return rows.Count > 0;
        }

        public string GetString(int columnIndex)
        {
            if (position < 0 || position >= rows.Count)
            {
                throw new CursorIndexOutOfBoundsException("Index " + position + " requested, with a size of " + rows.Count);
            }
            return rows[position][columnIndex]?.ToString();
        }

        public void Close()
        {
            rows.Clear();
            position = -1;
        }
    }

    [Register("android/database/CursorIndexOutOfBoundsException", DoNotGenerateAcw = true)]
    public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url)
                {
                    // The resolver argument goes unused here, whereas Android opens the Uri's
                    // stream through it.
                    var bitmap = BitmapFactory.DecodeFile(Device.PathOf(url));
                    if (bitmap == null)
                    {
                        throw new Java.IO.FileNotFoundException(url.ToString());
                    }
                    return bitmap;
                }

                public static class InterfaceConsts
                {
                    public const string Data = "_data";
                }
            }
        }
    }
}
