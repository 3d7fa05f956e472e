using Android.Content;
using Android.Net;

namespace ValtaNex.Helpers
{
    public static class ConnectivityHelper
    {
        /// <summary>
        /// True only when the active network is Wi-Fi and it is connected.
        /// </summary>
        public static bool HasActiveWifiConnection()
        {
            var connectivityManager = Android.App.Application.Context.GetSystemService(Context.ConnectivityService) as ConnectivityManager;
            var networkInfo = connectivityManager?.ActiveNetworkInfo;

            return networkInfo != null && networkInfo.Type == ConnectivityType.Wifi && networkInfo.IsConnected;
        }
    }
}
