// Stand-in of the phone itself for the ValtaNex app: the plumbing that Android's system (zygote, activity manager,
// resource loader, UI looper) provides on a device. Not an Android API; the Launcher and the tests drive it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using SkiaSharp;

namespace Android.App
{
    public static partial class Device
    {
        static readonly object gate = new object();
        static readonly List<Work> queue = new List<Work>();
        static readonly List<Activity> activities = new List<Activity>();
        static readonly List<Dialog> dialogs = new List<Dialog>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly List<Tuple<BroadcastReceiver, IntentFilter>> receivers = new List<Tuple<BroadcastReceiver, IntentFilter>>();
        static long sequence;
        static int serviceStartId;
        static int uiThread;
        static int restingPool;
        static int operations;
        static int requests;
        static bool watching;
        static XElement manifest;

        internal static Assembly App { get; private set; }

        static string AppDir { get; set; } = AppContext.BaseDirectory;

        static Application Application { get; set; }

        internal static ResourceTable Resources { get; private set; } = new ResourceTable(null, null);

        static Activity TopActivity => activities.Count == 0 ? null : activities[activities.Count - 1];

        internal static string PackageName => (string)Manifest?.Attribute("package") ?? App?.GetName().Name.ToLowerInvariant() ?? "app";

        internal static string VersionName => (string)Manifest?.Attribute(AndroidNs + "versionName") ?? "1.0";

        internal static int VersionCode => (int?)Manifest?.Attribute(AndroidNs + "versionCode") ?? 1;

        internal static string ExternalStoragePath => System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "sdcard");

        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        static XElement Manifest
        {
            get
            {
                if (manifest == null)
                {
                    var path = System.IO.Path.Combine(AppDir, "Properties", "AndroidManifest.xml");
                    manifest = File.Exists(path) ? XDocument.Load(path).Root : new XElement("manifest");
                }
                return manifest;
            }
        }

        internal static bool IsUiThread => uiThread == 0 || Thread.CurrentThread.ManagedThreadId == uiThread;

        // Boots the app as the phone does: creates the [Application] class, calls OnCreate, then starts the
        // [Activity(MainLauncher = true)] activity. appDir holds Resources/, Assets/ and Properties/ (default: the app's folder).
        // A second start first closes the running app (its activities, dialogs, services and queued work).
        public static void Start(Assembly app, Type resourceType, string appDir = null)
        {
            Reset();
            if (display == null)
            {
                // What the app writes to standard output goes to the device log (standard error), as on a phone.
                display = Console.Out;
                Console.SetOut(Console.Error);
            }
            App = app;
            AppDir = appDir ?? System.IO.Path.GetDirectoryName(app.Location);
            manifest = null;
            Resources = new ResourceTable(resourceType, System.IO.Path.Combine(AppDir, "Resources"));
            uiThread = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new UiContext());

            var appType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
            Application = appType == null ? new Application() : (Application)Create(appType);
            Application.AttachBase(new Context());
            Application.Context = Application;
            Application.OnCreate();

            var main = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (main != null)
            {
                var intent = new Intent(Application, main).SetAction(Intent.ActionMain);
                StartActivity(Application, intent, -1);
            }
            var end = Now + 10000;
            while (TopActivity?.IsResumed != true && Now < end)
            {
                if (!RunOne())
                {
                    Thread.Sleep(5);
                }
            }
        }

        static void Reset()
        {
            if (!watching)
            {
                watching = true;
                DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
            }
            foreach (var a in activities.Where(a => !a.IsDestroyed).Reverse().ToArray())
            {
                try
                {
                    a.PerformDestroy();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
            }
            activities.Clear();
            dialogs.Clear();
            services.Clear();
            receivers.Clear();
            content.Clear();
            events.Clear();
            photo = null;
            LocationManager.Instance.RemoveAll();
            AndroidHUD.AndHUD.Shared.Dismiss();
            lock (gate)
            {
                queue.Clear();
                operations = 0;
                restingPool = int.MaxValue;
            }
        }

        // An exception no app code caught: Android would end the app; the device reports it on the screen and goes on.
        internal static void Crash(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Console.Error.WriteLine("E/AndroidRuntime: FATAL EXCEPTION: " + e);
            events.Add("! " + e.GetType().Name + ": " + e.Message);
        }

        // Counts the HTTP requests in flight (HttpClient's diagnostic events), so the loop waits for their answers.
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key.EndsWith(".Start", StringComparison.Ordinal))
                {
                    Interlocked.Increment(ref requests);
                }
                else if (e.Key.EndsWith(".Stop", StringComparison.Ordinal))
                {
                    Interlocked.Decrement(ref requests);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        static object Create(Type type)
        {
            var handleCtor = type.GetConstructor(new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) });
            if (type.GetConstructor(Type.EmptyTypes) == null && handleCtor != null)
            {
                return handleCtor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer });
            }
            return Activator.CreateInstance(type);
        }

        // The UI loop.

        sealed class Work
        {
            public long Due;
            public long Seq;
            public Action Action;
        }

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsUiThread)
                {
                    d(state);
                }
                else
                {
                    using (var done = new ManualResetEventSlim())
                    {
                        Device.Post(() =>
                        {
                            try
                            {
                                d(state);
                            }
                            finally
                            {
                                done.Set();
                            }
                        });
                        done.Wait();
                    }
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            // async void methods: while one is running, the loop needs a longer quiet spell to be idle.
            public override void OperationStarted() => Interlocked.Increment(ref operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        }

        static long Now => System.Environment.TickCount64;

        internal static void Post(Action action)
        {
            PostDelayed(action, 0);
        }

        internal static void PostDelayed(Action action, long delayMillis)
        {
            lock (gate)
            {
                queue.Add(new Work { Due = Now + Math.Max(0, delayMillis), Seq = ++sequence, Action = action });
                Monitor.PulseAll(gate);
            }
        }

        // Runs one piece of due work on the calling (UI) thread; false when none is due.
        static bool RunOne()
        {
            Work next;
            lock (gate)
            {
                var now = Now;
                next = queue.Where(w => w.Due <= now).OrderBy(w => w.Due).ThenBy(w => w.Seq).FirstOrDefault();
                if (next == null)
                {
                    return false;
                }
                queue.Remove(next);
            }
            try
            {
                next.Action();
            }
            catch (Exception e)
            {
                Crash(e);
            }
            return true;
        }

        // Runs the loop until it is idle: no work due within 3 s, no HTTP request in flight, and nothing run for
        // 150 ms (10 s while the thread pool is busier than at rest or holds queued work, 2.5 s while an async void
        // method is still running, e.g. one awaiting a dialog); at most timeoutMillis.
        public static void RunUntilIdle(int timeoutMillis = 30000)
        {
            var end = Now + timeoutMillis;
            var last = Now;
            while (Now < end)
            {
                if (RunOne())
                {
                    last = Now;
                    continue;
                }
                lock (gate)
                {
                    var now = Now;
                    var due = queue.Count == 0 ? long.MaxValue : queue.Min(w => w.Due);
                    var quiet = requests > 0 || due - now < 3000 ? long.MaxValue : PoolBusy() ? 10000 : operations > 0 ? 2500 : 150;
                    if (now - last >= quiet)
                    {
                        return;
                    }
                    if (due > now)
                    {
                        Monitor.Wait(gate, (int)Math.Min(20, due - now));
                    }
                }
            }
        }

        // Whether the thread pool runs more work than the least seen since the start, or holds queued work items that
        // no thread has taken yet (when the UI thread is itself a pool thread, work that it queues can wait in its
        // local queue): work that the app awaits, such as a database write, is still to run and will come back to the loop.
        static bool PoolBusy()
        {
            ThreadPool.GetAvailableThreads(out var available, out _);
            ThreadPool.GetMaxThreads(out var max, out _);
            restingPool = Math.Min(restingPool, max - available);
            return max - available > restingPool || ThreadPool.PendingWorkItemCount > 0;
        }

        /// <summary>
        /// Only the camera feature is reported as present; for any other feature name this stub
        /// answers false, whereas Android's PackageManager.hasSystemFeature answers true for every
        /// feature the device declares.
        /// </summary>
        internal static bool HasSystemFeature(string name) => name == Android.Content.PM.PackageManager.FeatureCamera;

        // The intents the device answers itself: camera, gallery, browser.
        internal static bool HandlesExternally(Intent intent)
        {
            switch (intent.Action)
            {
                case Android.Provider.MediaStore.ActionImageCapture:
                case Intent.ActionPick:
                case Intent.ActionView:
                    return true;
                default:
                    return false;
            }
        }

        // Activities.

        internal static void StartActivity(Context from, Intent intent, int requestCode, Fragment fragment = null)
        {
            var type = intent.Component?.Type;
            var caller = from as Activity ?? TopActivity;
            if (type == null)
            {
                Log("ActivityManager", "START " + intent.Action + " " + intent.Data);
                events.Add("> " + intent.Action + (intent.Data == null ? "" : " " + intent.Data));
                if (requestCode >= 0)
                {
                    Post(() => Answer(caller, intent, requestCode, fragment));
                }
                return;
            }
            Post(() =>
            {
                var activity = (Activity)Create(type);
                activity.Intent = intent;
                activity.Caller = caller;
                activity.RequestCode = requestCode;
                activity.RequestFragment = fragment;
                bool clear = (intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0;
                var below = TopActivity;
                if (below != null && !below.IsFinishing)
                {
                    below.PerformPause();
                }
                activities.Add(activity);
                activity.AttachBase(Application);
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
                if (below != null && !below.IsFinishing)
                {
                    below.PerformStop();
                }
                if (clear)
                {
                    foreach (var old in activities.Where(a => a != activity).ToArray())
                    {
                        activities.Remove(old);
                        if (!old.IsDestroyed)
                        {
                            old.PerformDestroy();
                        }
                    }
                }
            });
        }

        // The device's camera and gallery: the camera writes a JPEG (the `photo` file, or a plain picture) to the
        // intent's output, and is cancelled when the output's folder does not exist; the gallery hands out the `photo`
        // file as a content URI, or is cancelled without one.
        static void Answer(Activity caller, Intent intent, int requestCode, Fragment fragment)
        {
            var result = Result.Canceled;
            Intent data = null;
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture && intent.Extras?.GetParcelable(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output
                && Directory.Exists(System.IO.Path.GetDirectoryName(PathOf(output))))
            {
                var path = PathOf(output);
                if (photo != null && (photo.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || photo.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)))
                {
                    File.Copy(photo, path, true);
                }
                else
                {
                    using (var bitmap = photo != null ? SKBitmap.Decode(photo) : new SKBitmap(640, 480))
                    using (var jpeg = (photo != null ? bitmap : Fill(bitmap)).Encode(SKEncodedImageFormat.Jpeg, 90))
                    {
                        // As a phone camera does, with an Exif block whose Orientation (0x0112) is 1, normal.
                        var bytes = jpeg.ToArray();
                        var exif = new byte[] { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0 };
                        File.WriteAllBytes(path, bytes.Take(2).Concat(exif).Concat(bytes.Skip(2)).ToArray());
                    }
                }
                result = Result.Ok;
            }
            else if (intent.Action == Intent.ActionPick && photo != null)
            {
                data = new Intent { Data = AddContent(photo) };
                result = Result.Ok;
            }
            if (fragment != null)
            {
                fragment.OnActivityResult(requestCode, result, data);
            }
            else if (caller != null && !caller.IsDestroyed)
            {
                caller.PerformActivityResult(requestCode, result, data);
            }
        }

        static SKBitmap Fill(SKBitmap bitmap)
        {
            bitmap.Erase(new SKColor(0x4c, 0x8c, 0x3c));
            return bitmap;
        }

        internal static void FinishActivity(Activity activity)
        {
            Post(() =>
            {
                bool top = TopActivity == activity;
                activities.Remove(activity);
                if (top)
                {
                    activity.PerformPause();
                }
                var below = TopActivity;
                if (activity.RequestCode >= 0 && activity.Caller != null && !activity.Caller.IsDestroyed)
                {
                    if (activity.RequestFragment != null)
                    {
                        activity.RequestFragment.OnActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                    }
                    else
                    {
                        activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
                    }
                }
                if (top && below != null)
                {
                    below.PerformRestart();
                    below.PerformStart();
                    below.PerformResume();
                }
                activity.PerformStop();
                activity.PerformDestroy();
            });
        }

        internal static void InvalidateOptionsMenu(Activity activity)
        {
            activity.OptionsMenu = null;
        }

        // Menus, layouts, dialogs and the log.

        internal static void InflateMenu(Context context, int menuRes, IMenu menu)
        {
            Resources.InflateMenu(menuRes, menu);
        }

        internal static View Inflate(Context context, int resource) => Resources.Inflate(context, resource);

        internal static void ShowDialog(Dialog dialog)
        {
            dialogs.Add(dialog);
        }

        internal static void DismissDialog(Dialog dialog)
        {
            dialogs.Remove(dialog);
        }

        internal static void Log(string tag, string message)
        {
            Console.Error.WriteLine("I/" + tag + ": " + message);
        }

        // Services and broadcasts.

        // The app's service class for the intent: named by its component, or whose [IntentFilter] lists the action.
        static Type ServiceType(Intent intent)
        {
            if (intent.Component != null)
            {
                return intent.Component.Type;
            }
            return App?.GetTypes().FirstOrDefault(t => typeof(Service).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)));
        }

        internal static ComponentName StartService(Context context, Intent intent)
        {
            var type = ServiceType(intent);
            if (type == null)
            {
                return null;
            }
            var component = intent.Component ?? new ComponentName(context, type);
            Post(() =>
            {
                if (!services.TryGetValue(type, out var service))
                {
                    service = (Service)Create(type);
                    service.AttachBase(Application);
                    services[type] = service;
                    service.OnCreate();
                }
                service.OnStartCommand(intent, 0, ++serviceStartId);
            });
            return component;
        }

        internal static void StopService(Service service)
        {
            Post(() =>
            {
                if (services.TryGetValue(service.GetType(), out var running) && running == service)
                {
                    services.Remove(service.GetType());
                    service.OnDestroy();
                }
            });
        }

        internal static void SendBroadcast(Context context, Intent intent)
        {
            Post(() =>
            {
                // An explicit broadcast goes to a new instance of the receiver class the manifest declares.
                if (intent.Component != null)
                {
                    ((BroadcastReceiver)Create(intent.Component.Type)).OnReceive(context, intent);
                    return;
                }
                foreach (var r in receivers.ToArray())
                {
                    if (r.Item2.HasAction(intent.Action))
                    {
                        r.Item1.OnReceive(context, intent);
                    }
                }
            });
        }

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            receivers.Add(Tuple.Create(receiver, filter));
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            if (receivers.RemoveAll(r => r.Item1 == receiver) == 0)
            {
                throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        internal static Java.Lang.Object GetSystemService(Context context, string name)
        {
            switch (name)
            {
                case Context.LocationService: return LocationManager.Instance;
                case Context.ConnectivityService: return Android.Net.ConnectivityManager.Instance;
                case Context.LayoutInflaterService: return LayoutInflater.From(context);
                // Only the location, connectivity and layout-inflater services are given; any
                // other name yields null in this stub, whereas Android returns the matching system
                // manager (a NotificationManager for the notification service, for example).
                default: return null;
            }
        }

        // Files, content and assets.

        internal static string AssetPath(string name) => System.IO.Path.Combine(AppDir, "Assets", name ?? "");

        // The file behind a file:, content: (gallery pick) or plain-path URI.
        internal static string PathOf(Android.Net.Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            if (uri.Scheme == "content")
            {
                return content.TryGetValue(uri.ToString(), out var path) ? path : throw new Java.IO.FileNotFoundException(uri.ToString());
            }
            return uri.Path;
        }

        static readonly Dictionary<string, string> content = new Dictionary<string, string>();

        // A picked file as the gallery hands it out: a content URI whose _data column is the file.
        internal static Android.Net.Uri AddContent(string path)
        {
            var uri = Android.Net.Uri.Parse("content://media/external/images/media/" + (content.Count + 1));
            content[uri.ToString()] = path;
            return uri;
        }

        internal static ICursor Query(Android.Net.Uri uri, string[] projection)
        {
            var path = PathOf(uri);
            var columns = projection ?? new[] { Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data };
            var cursor = new MatrixCursor(columns);
            cursor.AddRow(columns.Select(c => c == Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data ? (object)path : System.IO.Path.GetFileName(path)).ToArray());
            return cursor;
        }
    }

    // The app's resources: ids from its Resource class, values from Resources/values*/*.xml, files from Resources/<type>/.
    sealed class ResourceTable
    {
        readonly Dictionary<int, Tuple<string, string>> names = new Dictionary<int, Tuple<string, string>>();
        readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        readonly Dictionary<string, XElement> values = new Dictionary<string, XElement>();
        readonly string dir;

        public ResourceTable(Type resourceType, string dir)
        {
            this.dir = dir;
            if (resourceType != null)
            {
                foreach (var nested in resourceType.GetNestedTypes())
                {
                    var type = TypeName(nested.Name);
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int id = (int)f.GetValue(null);
                        names[id] = Tuple.Create(type, f.Name);
                        ids[type + "/" + f.Name] = id;
                    }
                }
            }
            if (dir != null && Directory.Exists(dir))
            {
                // Only the unqualified values folder and the values-<language> folders are read,
                // with the language taken from the current culture; Android also matches region,
                // density, orientation and other qualifiers and picks the best-matching folder.
                foreach (var valuesDir in Directory.GetDirectories(dir, "values").Concat(Directory.GetDirectories(dir, "values-*").Where(d => d.EndsWith("-" + Language, StringComparison.Ordinal))))
                {
                    foreach (var file in Directory.GetFiles(valuesDir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        foreach (var e in XDocument.Load(file).Root.Elements())
                        {
                            var type = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
                            values[TypeName(type) + "/" + (string)e.Attribute("name")] = e;
                        }
                    }
                }
            }
        }

        static string Language => CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

        // Resource class names and XML element names to the aapt type name.
        static string TypeName(string name)
        {
            switch (name)
            {
                case "Id": return "id";
                case "Attribute": return "attr";
                case "Animation": return "anim";
                case "Animator": return "animator";
                case "Dimension": return "dimen";
                case "String": case "string": return "string";
                case "Boolean": return "bool";
                case "string-array": case "Array": return "array";
                default: return name.ToLowerInvariant();
            }
        }

        public Tuple<string, string> NameOf(int id)
        {
            if (!names.TryGetValue(id, out var name))
            {
                throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            return name;
        }

        public int GetIdentifier(string name, string defType)
        {
            var key = name.Contains("/") ? name.TrimStart('@') : defType + "/" + name;
            return ids.TryGetValue(key, out var id) ? id : 0;
        }

        XElement Value(int id, string type)
        {
            var name = NameOf(id);
            if (!values.TryGetValue(type + "/" + name.Item2, out var e))
            {
                throw new Resources.NotFoundException(type + " resource ID #0x" + id.ToString("x") + " (" + name.Item1 + "/" + name.Item2 + ")");
            }
            return e;
        }

        string Resolve(string text, string type)
        {
            if (text != null && text.StartsWith("@", StringComparison.Ordinal))
            {
                var key = text.Substring(1).Replace("+", "");
                if (values.TryGetValue(key, out var e))
                {
                    return Resolve(e.Value, type);
                }
                throw new Resources.NotFoundException(text);
            }
            return text;
        }

        public string GetString(int id) => Unescape(Resolve(Value(id, "string").Value, "string"));

        public int GetInteger(int id) => int.Parse(Resolve(Value(id, "integer").Value, "integer"), CultureInfo.InvariantCulture);

        public float GetDimension(int id) => ParseDimension(Resolve(Value(id, "dimen").Value, "dimen"));

        public Color GetColor(int id) => Color.ParseColor(Resolve(Value(id, "color").Value.Trim(), "color"));

        internal static float ParseDimension(string text)
        {
            var metrics = Android.Content.Res.Resources.System.DisplayMetrics;
            text = text.Trim();
            int i = 0;
            while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == '-'))
            {
                i++;
            }
            var number = float.Parse(text.Substring(0, i), CultureInfo.InvariantCulture);
            switch (text.Substring(i))
            {
                case "dp": case "dip": return number * metrics.Density;
                case "sp": return number * metrics.ScaledDensity;
                // Any unit other than dp, dip or sp, including pt, in and mm, comes back as the
                // bare number here; Android's TypedValue converts pt, in and mm using the
                // display's xdpi.
                default: return number;
            }
        }

        static string Unescape(string s)
        {
            if (s == null)
            {
                return null;
            }
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
            {
                s = s.Substring(1, s.Length - 2);
            }
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        public Drawable GetDrawable(int id)
        {
            var name = NameOf(id);
            return name.Item1 == "color" ? new ColorDrawable(GetColor(id)) { Source = "@color/" + name.Item2 } : LoadDrawable(name.Item1, name.Item2);
        }

        Drawable LoadDrawable(string type, string name)
        {
            var source = "@" + type + "/" + name;
            var file = FindFile(type, name) ?? throw new Resources.NotFoundException("File " + source + " not found");
            if (file.EndsWith(".xml", StringComparison.Ordinal))
            {
                var root = XDocument.Load(file).Root;
                if (root.Name.LocalName == "clip")
                {
                    return new ClipDrawable(Reference((string)root.Attribute(Device.AndroidNs + "drawable")), 0, 0) { Source = source };
                }
            }
            // No image is decoded: any bitmap file gives an empty BitmapDrawable tagged with its
            // source. Any XML drawable other than clip, such as a selector or a shape, gets that
            // same placeholder, whereas Android inflates the image or XML it names.
            return new BitmapDrawable(null, null) { Source = source };
        }

        // A drawable attribute of a resource file: @drawable/x, @color/x or #colour.
        Drawable Reference(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            if (value.StartsWith("#", StringComparison.Ordinal))
            {
                return new ColorDrawable(Color.ParseColor(value)) { Source = value };
            }
            var parts = value.TrimStart('@').Split('/');
            if (parts.Length != 2)
            {
                throw new Resources.NotFoundException(value);
            }
            return parts[0] == "color" ? new ColorDrawable(Color.ParseColor(Resolve(value, "color").Trim())) { Source = value } : LoadDrawable(parts[0], parts[1]);
        }

        public Android.Views.Animations.Animation LoadAnimation(int id)
        {
            var name = NameOf(id);
            if (FindFile(name.Item1, name.Item2) == null)
            {
                throw new Resources.NotFoundException("File @" + name.Item1 + "/" + name.Item2 + " not found");
            }
            // Only the file's existence is checked, and the result is an empty AnimationSet;
            // Android's AnimationUtils.loadAnimation parses the XML into the animations it
            // describes.
            return new AnimationSet(true) { Source = "@" + name.Item1 + "/" + name.Item2 };
        }

        // Layouts: one view per element, created by its class's (Context, IAttributeSet) constructor.
        static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();

        public View Inflate(Context context, int id)
        {
            var name = NameOf(id);
            var file = FindFile("layout", name.Item2) ?? throw new Resources.NotFoundException("File @layout/" + name.Item2 + " not found");
            return CreateView(context, XDocument.Load(file).Root);
        }

        View CreateView(Context context, XElement e)
        {
            var attrs = new AttributeSet();
            foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                attrs.Add(a.Name.LocalName, a.Value);
            }
            var view = (View)Activator.CreateInstance(ViewType(e.Name.LocalName), context, attrs);
            var value = attrs.GetAttributeValue(null, "id");
            if (value != null && ids.TryGetValue("id/" + value.Substring(value.IndexOf('/') + 1), out var viewId))
            {
                view.Id = viewId;
            }
            value = attrs.GetAttributeValue(null, "text");
            if (value != null && view is TextView text)
            {
                text.Text = Unescape(Resolve(value, "string"));
            }
            value = attrs.GetAttributeValue(null, "visibility");
            if (value != null)
            {
                view.Visibility = value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }
            value = attrs.GetAttributeValue(null, "src");
            if (value != null && view is ImageView image)
            {
                image.SetImageDrawable(Reference(value));
            }
            view.Background = Reference(attrs.GetAttributeValue(null, "background")) ?? view.Background;
            foreach (var child in e.Elements())
            {
                ((ViewGroup)view).AddView(CreateView(context, child));
            }
            return view;
        }

        // Framework short names (TextView, WebView), [Register]ed Java names, or the app's own classes by full name.
        static Type ViewType(string tag)
        {
            lock (viewTypes)
            {
                if (viewTypes.Count == 0)
                {
                    foreach (var t in typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t)))
                    {
                        var register = t.GetCustomAttribute<Android.Runtime.RegisterAttribute>();
                        if (register != null)
                        {
                            viewTypes[register.Name.Replace('/', '.')] = t;
                        }
                    }
                }
                var candidates = tag.Contains('.') ? new[] { tag } : new[] { "android.widget." + tag, "android.view." + tag, "android.webkit." + tag };
                foreach (var n in candidates)
                {
                    if (viewTypes.TryGetValue(n, out var known))
                    {
                        return known;
                    }
                }
                var type = Device.App?.GetTypes().FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && string.Equals(t.FullName, tag, StringComparison.OrdinalIgnoreCase));
                return viewTypes[tag] = type ?? throw new Java.Lang.RuntimeException("Binary XML file: Error inflating class " + tag);
            }
        }

        internal string IdName(int id) => names.TryGetValue(id, out var name) && name.Item1 == "id" ? name.Item2 : null;

        internal string Label(string value) => value != null && value.StartsWith("@string/", StringComparison.Ordinal) ? Unescape(Resolve(value, "string")) : value;

        public void InflateMenu(int id, IMenu menu)
        {
            var name = NameOf(id);
            var file = FindFile("menu", name.Item2) ?? throw new Resources.NotFoundException("File @menu/" + name.Item2 + " not found");
            foreach (var item in XDocument.Load(file).Root.Descendants("item"))
            {
                var itemId = (string)item.Attribute(Device.AndroidNs + "id");
                var title = (string)item.Attribute(Device.AndroidNs + "title");
                var mi = menu.Add(0, itemId == null ? 0 : GetIdentifier(itemId.Replace("+", ""), "id"), 0, Unescape(Resolve(title, "string")));
                var icon = (string)item.Attribute(Device.AndroidNs + "icon");
                if (icon != null && GetIdentifier(icon, "drawable") != 0)
                {
                    mi.SetIcon(GetDrawable(GetIdentifier(icon, "drawable")));
                }
            }
        }

        string FindFile(string type, string name)
        {
            if (dir == null || !Directory.Exists(dir))
            {
                return null;
            }
            foreach (var d in Directory.GetDirectories(dir, type).Concat(Directory.GetDirectories(dir, type + "-*")))
            {
                // The unqualified folder is searched first, then each qualified folder in
                // directory-listing order, and the first file with a matching name wins; Android
                // instead chooses the qualifier folder that best fits the device configuration.
                var f = Directory.GetFiles(d, name + ".*").FirstOrDefault();
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }
    }
}
