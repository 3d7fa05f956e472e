// Stand-in of Android.Content, Android.Content.PM and Android.Content.Res for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public partial class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";

        public Context()
        {
        }

        public Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public virtual Context ApplicationContext => Application.Context ?? this;

        public virtual Resources Resources => Resources.System;

        public virtual Android.Content.Res.AssetManager Assets => Android.Content.Res.AssetManager.Instance;

        public virtual string PackageName => Device.PackageName;

        public virtual Android.Content.PM.PackageManager PackageManager => Android.Content.PM.PackageManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual Java.Lang.Object GetSystemService(string name) => Device.GetSystemService(this, name);

        public virtual void StartActivity(Intent intent)
        {
            Device.StartActivity(this, intent, -1);
        }

        public virtual ComponentName StartService(Intent service)
        {
            return Device.StartService(this, service);
        }

        public virtual void SendBroadcast(Intent intent)
        {
            Device.SendBroadcast(this, intent);
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.RegisterReceiver(receiver, filter);
            // Always returns null in this stub, whereas Android returns the current sticky
            // broadcast that matches the filter when one exists.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            Device.UnregisterReceiver(receiver);
        }
    }

    [Register("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        Context baseContext;

        public ContextWrapper(Context @base)
        {
            baseContext = @base;
        }

        public ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>
        /// With a null base context, each override here falls back to the stub Context's own value,
        /// whereas Android's ContextWrapper throws on a null base.
        /// </summary>
        public override Resources Resources => baseContext?.Resources ?? base.Resources;

        public override Android.Content.Res.AssetManager Assets => baseContext?.Assets ?? base.Assets;

        public override string PackageName => baseContext?.PackageName ?? base.PackageName;

        public override Android.Content.PM.PackageManager PackageManager => baseContext?.PackageManager ?? base.PackageManager;

        public override ContentResolver ContentResolver => baseContext?.ContentResolver ?? base.ContentResolver;

        public override Java.Lang.Object GetSystemService(string name) => baseContext?.GetSystemService(name) ?? base.GetSystemService(name);

        protected virtual void AttachBaseContext(Context @base)
        {
            baseContext = @base;
        }

        internal void AttachBase(Context @base)
        {
            AttachBaseContext(@base);
        }
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        ClearTask = 0x00008000,
        NewTask = 0x10000000,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
    }

    [Register("android/content/Intent", DoNotGenerateAcw = true)]
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionMain = "android.intent.action.MAIN";

        readonly Bundle extras = new Bundle();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public Bundle Extras => extras.IsEmpty ? null : extras;

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public string Package { get; set; }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras.PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            extras.PutBoolean(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras.PutParcelable(name, value);
            return this;
        }

        public string GetStringExtra(string name) => extras.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => extras.GetInt(name, defaultValue);

        public bool GetBooleanExtra(string name, bool defaultValue) => extras.GetBoolean(name, defaultValue);
    }

    [Register("android/content/ComponentName", DoNotGenerateAcw = true)]
    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type)
        {
            PackageName = context?.PackageName;
            Type = type;
        }

        public string PackageName { get; }

        public Type Type { get; }
    }

    [Register("android/content/IntentFilter", DoNotGenerateAcw = true)]
    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();

        public IntentFilter(string action)
        {
            actions.Add(action);
        }

        public bool HasAction(string action) => actions.Contains(action);
    }

    [Register("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }

    [Register("android/content/ContentResolver", DoNotGenerateAcw = true)]
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // The selection, its arguments and the sort order are ignored in this stub, whereas
            // Android's resolver passes them on to the provider.
            return Device.Query(uri, projection);
        }
    }

    [Register("android/content/ActivityNotFoundException", DoNotGenerateAcw = true)]
    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
        MatchDefaultOnly = 65536,
    }

    [Register("android/content/pm/ResolveInfo", DoNotGenerateAcw = true)]
    public class ResolveInfo : Java.Lang.Object
    {
    }

    [Register("android/content/pm/PackageInfo", DoNotGenerateAcw = true)]
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    [Register("android/content/pm/PackageManager", DoNotGenerateAcw = true)]
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            // The flags and the package name are not checked here, so any name gets an entry with
            // the device's version, whereas Android throws NameNotFoundException for a package
            // that is not installed.
            return new PackageInfo { PackageName = packageName, VersionName = Device.VersionName, VersionCode = Device.VersionCode };
        }

        public const string FeatureCamera = "android.hardware.camera";

        public bool HasSystemFeature(string name) => Device.HasSystemFeature(name);

        // The device's own camera, gallery and browser answer their intents.
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var list = new List<ResolveInfo>();
            if (Device.HandlesExternally(intent))
            {
                list.Add(new ResolveInfo());
            }
            return list;
        }
    }
}

namespace Android.Content.Res
{
    [Register("android/content/res/Resources", DoNotGenerateAcw = true)]
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources System = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public virtual string GetString(int id) => Device.Resources.GetString(id);

        public int GetInteger(int id) => Device.Resources.GetInteger(id);

        public float GetDimension(int id) => Device.Resources.GetDimension(id);

        public Color GetColor(int id) => Device.Resources.GetColor(id);

        public Drawable GetDrawable(int id) => Device.Resources.GetDrawable(id);

        /// <summary>
        /// The package argument is ignored in this stub, unlike Android, which uses it when the
        /// name carries no package of its own.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => Device.Resources.GetIdentifier(name, defType);

        [Register("android/content/res/Resources$NotFoundException", DoNotGenerateAcw = true)]
        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }

    [Register("android/content/res/AssetManager", DoNotGenerateAcw = true)]
    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Device.AssetPath(fileName);
            if (!System.IO.File.Exists(path))
            {
                throw new Java.IO.FileNotFoundException(fileName);
            }
            // StartOffset is always 0 and Length is the whole file here, whereas in Android the
            // descriptor usually points into the app package with the asset at an offset.
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new System.IO.FileInfo(path).Length);
        }
    }

    [Register("android/content/res/AssetFileDescriptor", DoNotGenerateAcw = true)]
    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fd, long startOffset, long length)
        {
            FileDescriptor = fd;
            StartOffset = startOffset;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }

        public long StartOffset { get; }

        public long Length { get; }

        /// <summary>
        /// Empty in this stub, unlike Android, which closes the underlying descriptor.
        /// </summary>
        public void Close()
        {
        }
    }
}
