// Stand-in of Android.App (activities, the application, dialogs and platform fragments) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1,
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Label { get; set; }
    }

    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        static Context context;

        public Application() : base(null)
        {
        }

        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static Context Context
        {
            get => context;
            internal set => context = value;
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }

    }

    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public partial class Activity : ContextThemeWrapper
    {
        Window window;
        FragmentManager fragmentManager;
        LayoutInflater layoutInflater;

        public Activity() : base(null)
        {
        }

        public Intent Intent { get; set; }

        public Window Window => window ?? (window = new Window(this));

        public virtual FragmentManager FragmentManager => fragmentManager ?? (fragmentManager = new FragmentManager(this));

        public LayoutInflater LayoutInflater => layoutInflater ?? (layoutInflater = LayoutInflater.From(this));

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        internal bool IsStarted { get; private set; }

        internal bool IsResumed { get; private set; }

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        internal IMenu OptionsMenu { get; set; }

        internal Activity Caller { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Fragment RequestFragment { get; set; }

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(LayoutInflater.Inflate(layoutResID, null, false));
        }

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public View FindViewById(int id) => Window.FindViewById<View>(id);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartActivity(this, intent, requestCode);
        }

        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                Device.FinishActivity(this);
            }
        }

        /// <summary>
        /// Both animations are ignored in this stub, whereas Android uses them for the transition
        /// to the next activity.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void InvalidateOptionsMenu()
        {
            Device.InvalidateOptionsMenu(this);
        }

        public virtual void OnBackPressed()
        {
            // This stub has no fragment back stack. After running any queued transactions the
            // activity always finishes, whereas Android first tries to pop the fragment back
            // stack.
            FragmentManager.ExecutePendingTransactions();
            Finish();
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        internal virtual void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal virtual void PerformStart()
        {
            IsStarted = true;
            OnStart();
            FragmentManager.DispatchStart();
        }

        internal virtual void PerformRestart()
        {
            OnRestart();
        }

        internal virtual void PerformResume()
        {
            IsResumed = true;
            OnResume();
            FragmentManager.DispatchResume();
            OnPostResume();
        }

        internal virtual void PerformPause()
        {
            IsResumed = false;
            FragmentManager.DispatchPause();
            OnPause();
        }

        internal virtual void PerformStop()
        {
            IsStarted = false;
            FragmentManager.DispatchStop();
            OnStop();
        }

        internal virtual void PerformDestroy()
        {
            FragmentManager.DispatchDestroy();
            OnDestroy();
            IsDestroyed = true;
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }
    }

    [Register("android/app/Service", DoNotGenerateAcw = true)]
    public abstract class Service : ContextWrapper
    {
        protected Service() : base(null)
        {
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        [return: GeneratedEnum]
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        public void StopSelf()
        {
            Device.StopService(this);
        }
    }

    [Register("android/app/ActivityManager", DoNotGenerateAcw = true)]
    public class ActivityManager : Java.Lang.Object
    {
    }

    [Register("android/app/Dialog", DoNotGenerateAcw = true)]
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        readonly Window window;

        public Dialog(Context context) : this(context, 0)
        {
        }

        /// <summary>
        /// themeResId is ignored in this stub, unlike Android, which applies that theme to the
        /// dialog.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            window = new Window(context);
        }

        public Context Context { get; }

        public Window Window => window;

        public bool IsShowing { get; private set; }

        public event EventHandler DismissEvent;

        public event EventHandler CancelEvent;

        /// <summary>
        /// Always returns true and changes nothing, whereas Android returns whether the requested
        /// feature is now enabled on the window.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;

        public void SetContentView(int layoutResID)
        {
            window.SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null, false));
        }

        public void SetContentView(View view)
        {
            window.SetContentView(view);
        }

        public T FindViewById<T>(int id) where T : View => window.FindViewById<T>(id);

        public virtual void Show()
        {
            if (IsShowing)
            {
                return;
            }
            IsShowing = true;
            Device.ShowDialog(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            Device.DismissDialog(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (IsShowing)
            {
                CancelEvent?.Invoke(this, EventArgs.Empty);
            }
            Dismiss();
        }

        public virtual void OnBackPressed()
        {
            Cancel();
        }
    }

    // The lifecycle callbacks of the platform and the support fragments, which their managers call.
    public abstract class FragmentLifecycle : Java.Lang.Object
    {
        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnDetach()
        {
        }
    }

    [Register("android/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : FragmentLifecycle
    {
        public Fragment()
        {
        }

        public Activity Activity { get; internal set; }

        public Context Context => Activity;

        public View View { get; internal set; }

        public FragmentManager FragmentManager { get; internal set; }

        public bool IsResumed { get; internal set; }

        internal bool IsStarted { get; set; }

        /// <summary>
        /// A detached fragment gets the system resources in this stub, whereas Android throws
        /// IllegalStateException when a fragment that is not attached to an activity asks for its
        /// resources.
        /// </summary>
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Android.Content.Res.Resources.System;

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartActivity(Activity, intent, requestCode, this);
        }

        public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }
    }

    [Register("android/app/DialogFragment", DoNotGenerateAcw = true)]
    public class DialogFragment : Fragment
    {
        public DialogFragment()
        {
        }

        public Dialog Dialog { get; internal set; }

        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual void Dismiss()
        {
            FragmentManager?.BeginTransaction().Remove(this).Commit();
        }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }
    }

    [Register("android/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        enum HostState
        {
            Created,
            Started,
            Resumed,
            Destroyed,
        }

        readonly Activity activity;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();
        HostState state;

        internal FragmentManager(Activity activity)
        {
            this.activity = activity;
            bool started = activity != null && activity.IsStarted;
            bool resumed = activity != null && activity.IsResumed;
            state = resumed ? HostState.Resumed : started ? HostState.Started : HostState.Created;
        }

        internal IList<Fragment> Fragments => added;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public bool ExecutePendingTransactions()
        {
            bool any = pending.Count > 0;
            while (pending.Count > 0)
            {
                var t = pending[0];
                pending.RemoveAt(0);
                Run(t);
            }
            return any;
        }

        internal int Enqueue(FragmentTransaction t)
        {
            pending.Add(t);
            Device.Post(() => ExecutePendingTransactions());
            // Always returns 0. Android's Commit returns the back stack entry id, or a negative
            // number when the transaction was not added to the back stack, which this stub does
            // not support.
            return 0;
        }

        void Run(FragmentTransaction t)
        {
            foreach (var op in t.Ops)
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        AddFragment(op.Fragment, op.ContainerId);
                        break;
                    case FragmentTransaction.OpKind.Remove:
                        RemoveFragment(op.Fragment);
                        break;
                }
            }
        }

        void AddFragment(Fragment f, int containerId)
        {
            // A fragment that is added twice is skipped silently here, whereas Android throws
            // IllegalStateException for a fragment that is already added.
            if (added.Contains(f))
            {
                return;
            }
            added.Add(f);
            f.Activity = activity;
            f.FragmentManager = this;
            f.OnAttach(activity);
            f.OnCreate(null);
            var inflater = LayoutInflater.From(activity);
            var dialogFragment = f as DialogFragment;
            if (dialogFragment != null && dialogFragment.ShowsDialog)
            {
                var dialog = dialogFragment.OnCreateDialog(null);
                dialogFragment.Dialog = dialog;
                var view = f.OnCreateView(inflater, null, null);
                f.View = view;
                if (view != null)
                {
                    dialog.SetContentView(view);
                    f.OnViewCreated(view, null);
                }
                dialog.DismissEvent += (s, e) =>
                {
                    if (added.Contains(f))
                    {
                        dialogFragment.OnDismiss(dialog);
                        RemoveFragment(f);
                    }
                };
            }
            else
            {
                ViewGroup container = null;
                if (containerId != 0)
                {
                    // When no view matches the container id, the fragment's view is left
                    // unattached in this stub, whereas Android throws IllegalArgumentException.
                    container = activity.FindViewById<ViewGroup>(containerId);
                }
                var view = f.OnCreateView(inflater, container, null);
                f.View = view;
                if (view != null)
                {
                    container?.AddView(view);
                    f.OnViewCreated(view, null);
                }
            }
            f.OnActivityCreated(null);
            if (state == HostState.Started || state == HostState.Resumed)
            {
                Start(f);
            }
            if (state == HostState.Resumed)
            {
                Resume(f);
            }
        }

        void RemoveFragment(Fragment f)
        {
            if (!added.Remove(f))
            {
                return;
            }
            if (f.IsResumed)
            {
                f.IsResumed = false;
                f.OnPause();
            }
            if (f.IsStarted)
            {
                f.IsStarted = false;
                f.OnStop();
            }
            if (f.View != null)
            {
                f.OnDestroyView();
                (f.View.Parent as ViewGroup)?.RemoveView(f.View);
            }
            if (f is DialogFragment df && df.Dialog != null && df.Dialog.IsShowing)
            {
                df.Dialog.Dismiss();
            }
            f.OnDestroy();
            f.OnDetach();
            f.View = null;
            f.Activity = null;
        }

        static void Start(Fragment f)
        {
            f.IsStarted = true;
            f.OnStart();
            if (f is DialogFragment df && df.Dialog != null)
            {
                df.Dialog.Show();
            }
        }

        static void Resume(Fragment f)
        {
            f.IsResumed = true;
            f.OnResume();
        }

        internal void DispatchStart()
        {
            state = HostState.Started;
            foreach (var f in added.ToArray())
            {
                Start(f);
            }
        }

        internal void DispatchResume()
        {
            state = HostState.Resumed;
            foreach (var f in added.ToArray())
            {
                Resume(f);
            }
        }

        internal void DispatchPause()
        {
            state = HostState.Started;
            foreach (var f in added.ToArray())
            {
                f.IsResumed = false;
                f.OnPause();
            }
        }

        internal void DispatchStop()
        {
            state = HostState.Created;
            foreach (var f in added.ToArray())
            {
                f.IsStarted = false;
                f.OnStop();
            }
        }

        internal void DispatchDestroy()
        {
            state = HostState.Destroyed;
            foreach (var f in added.ToArray())
            {
                if (f.View != null)
                {
                    f.OnDestroyView();
                }
                f.OnDestroy();
                f.OnDetach();
            }
            added.Clear();
        }
    }

    [Register("android/app/FragmentTransaction", DoNotGenerateAcw = true)]
    public class FragmentTransaction : Java.Lang.Object
    {
        internal enum OpKind
        {
            Add,
            Remove,
        }

        internal sealed class Op
        {
            public OpKind Kind;
            public int ContainerId;
            public Fragment Fragment;
        }

        readonly FragmentManager manager;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        internal List<Op> Ops { get; } = new List<Op>();

        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            // The tag is not kept, unlike Android, which stores it on the fragment so that it can
            // be found by tag later.
            Ops.Add(new Op { Kind = OpKind.Add, ContainerId = containerViewId, Fragment = fragment });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Ops.Add(new Op { Kind = OpKind.Remove, Fragment = fragment });
            return this;
        }

        public int Commit() => manager.Enqueue(this);
    }
}
