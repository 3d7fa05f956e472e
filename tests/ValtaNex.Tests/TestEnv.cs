using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValtaNex.Tests
{
    // One scratch data folder, one in-process content server and the booted app for the whole run:
    // the app reads HOME and VALTANEX_BASE_URL once, as a phone's app reads its settings.
    public static class TestEnv
    {
        public static string BaseUrl { get; private set; }

        public static string Home { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            // The device's UI loop runs on the test's thread, a pool thread, and the test host's message loop holds
            // another for the whole run (the launcher's UI thread is its own): the pool's minimum counts both, so that
            // timers and awaited work do not wait up to a second for the pool to add a thread.
            ThreadPool.GetMinThreads(out var workers, out var ports);
            ThreadPool.SetMinThreads(workers + 2, ports);
            Home = Directory.CreateTempSubdirectory("valtanex-home").FullName;
            Environment.SetEnvironmentVariable("HOME", Home);
            var server = ForagingApi.Server.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().GetAwaiter().GetResult();
            BaseUrl = server.Urls.First();
            Environment.SetEnvironmentVariable("VALTANEX_BASE_URL", BaseUrl);
            // The app is booted as the launcher boots it, and its first sync finishes; this thread then gets
            // its own synchronization context back.
            var context = SynchronizationContext.Current;
            Database.Instance.Updated += (sender, e) => syncing &= SynchronizationContext.Current != device;
            Boot();
            Settle();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        // Whether the sync that the splash of the last start began on the UI loop is still running; it ends with the
        // database's Updated event on that loop.
        static volatile bool syncing;

        static SynchronizationContext device;

        // Starts the app afresh as the launcher does, on the calling thread, which becomes the UI thread.
        public static void Boot()
        {
            Settle();
            syncing = true;
            Android.App.Device.Start(typeof(ValtaNex.Droid.Resource).Assembly, typeof(ValtaNex.Droid.Resource));
            device = SynchronizationContext.Current;
        }

        // Runs the UI loop until the last start's sync has ended (at most 10 s): a new start drops the work queued on
        // the loop, and a feed dropped between its truncate and its insert would stay empty under a stored hash.
        internal static void Settle()
        {
            if (syncing)
            {
                SynchronizationContext.SetSynchronizationContext(device);
            }
            for (var end = Environment.TickCount64 + 10000; syncing && Environment.TickCount64 < end;)
            {
                Android.App.Device.RunUntilIdle(100);
            }
        }

        // The season rows are seeded without being awaited when the database opens.
        public static async Task<Database> Db()
        {
            var db = Database.Instance;
            for (int i = 0; i < 100 && (await db.GetSeasons()).Count < 12; i++)
            {
                await Task.Delay(20);
            }
            return db;
        }
    }

    // A test that drives the app on the device from its own thread, which becomes the UI thread:
    // Start boots the app afresh once the last start's sync has ended; Query reads the database off that
    // thread; the test thread's own synchronization context comes back afterwards.
    public abstract class DeviceTest : IDisposable
    {
        readonly SynchronizationContext context = SynchronizationContext.Current;

        protected static string Start()
        {
            Task.Run(TestEnv.Db).GetAwaiter().GetResult();
            TestEnv.Boot();
            return Android.App.Device.Screen();
        }

        // Only the splash, logged out, is left open, so no screen hears database updates that a test's
        // set-up makes off the device's thread; it returns once the splash's sync has ended, so that no such
        // set-up runs beside it.
        protected static void Leave()
        {
            ValtaNex.Helpers.Settings.DidLogIn = false;
            Start();
            TestEnv.Settle();
        }

        protected static string Do(string command) => Android.App.Device.Command(command);

        protected static T Query<T>(Func<Task<T>> query) => Task.Run(query).GetAwaiter().GetResult();

        public void Dispose() => SynchronizationContext.SetSynchronizationContext(context);
    }
}
