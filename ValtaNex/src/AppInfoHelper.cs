/*
 * Reports the platform as the fixed text "Android" and the app version as that name, an
 * underscore, then the installed version.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Version.Plugin;

namespace ValtaNex
{
	public static class AppInfoHelper
	{
		public static string GetPlatform()
		{
			return "Android";
		}

		public static string GetAppVersion() {
            return GetPlatform() + "_" + CrossVersion.Current.Version;
        }
	}
}
