// Stand-in for the Xam.Plugin.Version 1.x package (namespace Version.Plugin): only
// CrossVersion.Current.Version, which ValtaNex's AppInfoHelper reads.
namespace Version.Plugin
{
	public interface IVersion
	{
		string Version { get; }
	}

	public static class CrossVersion
	{
		static readonly IVersion current = new PackageVersion();

		public static IVersion Current => current;
	}

	/// <summary>
	/// The app's versionName, as the Android stand-in's package manager reports it.
	/// </summary>
	class PackageVersion : IVersion
	{
		public string Version
		{
			get
			{
				var ctx = Android.App.Application.Context;
				return ctx.PackageManager.GetPackageInfo(ctx.PackageName, 0).VersionName;
			}
		}
	}
}
