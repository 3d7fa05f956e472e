// Stand-in of the Android Support Library v4 (Android.Support.V4.App, .Content, .Content.Res, .View, .Widget) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Java.Lang;

namespace Android.Support.V4.App
{
    using Activity = global::Android.App.Activity;
    using Animation = global::Android.Views.Animations.Animation;
    using Result = global::Android.App.Result;
    using View = global::Android.Views.View;

    [Register("android/support/v4/app/Fragment", DoNotGenerateAcw = true)]
    public class Fragment : global::Android.App.FragmentLifecycle
    {
        internal const int Initializing = 0;
        internal const int Created = 1;
        internal const int ActivityCreated = 2;
        internal const int Started = 3;
        internal const int Resumed = 4;

        FragmentManager childFragmentManager;
        bool hasOptionsMenu;

        public Fragment()
        {
        }

        internal int State { get; set; }

        internal int ContainerId { get; set; }

        internal ViewGroup Container { get; set; }

        internal string FragmentTag { get; set; }

        internal bool Detached { get; set; }

        internal bool KeptByBackStack { get; set; }

        internal int NextTransit { get; set; }

        internal int NextAnim { get; set; }

        internal FragmentManager ChildManagerOrNull => childFragmentManager;

        public FragmentActivity Activity { get; internal set; }

        public Context Context => Activity;

        /// <summary>
        /// With no activity, this stub falls back to the system resources, whereas the support
        /// library's Fragment throws IllegalStateException when it is not attached.
        /// </summary>
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Android.Content.Res.Resources.System;

        public View View { get; internal set; }

        // Added to its manager and not detached, as Android's isAdded().
        public bool IsAdded => Activity != null && FragmentManager != null && FragmentManager.Added.Contains(this);

        public FragmentManager FragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => childFragmentManager ?? (childFragmentManager = new FragmentManager(this));

        public bool HasOptionsMenu
        {
            internal get => hasOptionsMenu;
            set
            {
                if (hasOptionsMenu != value)
                {
                    hasOptionsMenu = value;
                    if (Activity != null && !Detached)
                    {
                        Activity.InvalidateOptionsMenu();
                    }
                }
            }
        }

        public string GetString(int resId) => Resources.GetString(resId);

        public void StartActivity(Intent intent)
        {
            // With no activity, this throws NullReferenceException here, whereas the support
            // library throws IllegalStateException saying that the fragment is not attached.
            Activity.StartActivity(intent);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Activity.StartActivityFromFragment(this, intent, requestCode);
        }

        internal void ClearChildFragmentManager()
        {
            childFragmentManager = null;
        }

        public virtual Animation OnCreateAnimation(int transit, bool enter, int nextAnim) => null;

        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
        }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    [Register("android/support/v4/app/FragmentActivity", DoNotGenerateAcw = true)]
    public class FragmentActivity : Activity
    {
        FragmentManager supportFragmentManager;
        readonly List<Fragment> pendingResults = new List<Fragment>();

        public FragmentActivity()
        {
        }

        public FragmentManager SupportFragmentManager => supportFragmentManager ?? (supportFragmentManager = new FragmentManager(this));

        // Like the support library: the fragment's request index rides in the upper 16 bits.
        internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
        {
            if (requestCode == -1)
            {
                StartActivityForResult(intent, -1);
                return;
            }
            if ((requestCode & unchecked((int)0xffff0000)) != 0)
            {
                throw new IllegalArgumentException("Can only use lower 16 bits for requestCode");
            }
            int index = pendingResults.IndexOf(fragment);
            if (index < 0)
            {
                pendingResults.Add(fragment);
                index = pendingResults.Count - 1;
            }
            StartActivityForResult(intent, ((index + 1) << 16) + (requestCode & 0xffff));
        }

        // Menu items of the added fragments that have HasOptionsMenu, after the activity's own.
        internal bool DispatchCreateOptionsMenu(IMenu menu) => SupportFragmentManager.DispatchCreateOptionsMenu(menu, MenuInflater);

        internal bool DispatchOptionsItemSelected(IMenuItem item) => SupportFragmentManager.DispatchOptionsItemSelected(item);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportFragmentManager.DispatchState(Fragment.Created);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
            SupportFragmentManager.ExecutePendingTransactions();
            SupportFragmentManager.DispatchState(Fragment.Started);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.DispatchState(Fragment.Resumed);
            SupportFragmentManager.ExecutePendingTransactions();
        }

        protected override void OnPause()
        {
            base.OnPause();
            SupportFragmentManager.DispatchState(Fragment.Started);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SupportFragmentManager.DispatchState(Fragment.ActivityCreated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SupportFragmentManager.DispatchState(Fragment.Initializing);
        }

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
            {
                base.OnBackPressed();
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            int index = requestCode >> 16;
            if (index != 0)
            {
                index--;
                if (index < pendingResults.Count && pendingResults[index] != null)
                {
                    var fragment = pendingResults[index];
                    pendingResults[index] = null;
                    fragment.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
                }
                return;
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }
    }

    [Register("android/support/v4/app/FragmentManager", DoNotGenerateAcw = true)]
    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        readonly FragmentActivity activity;
        readonly Fragment parent;
        readonly List<Fragment> active = new List<Fragment>();
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        readonly List<Action> pending = new List<Action>();
        bool executing;

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        internal FragmentManager(Fragment parent)
        {
            this.parent = parent;
            State = parent.State;
        }

        internal int State { get; private set; }

        internal FragmentActivity Host => parent != null ? parent.Activity : activity;

        internal IList<Fragment> Added => added;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public void PopBackStack()
        {
            Enqueue(() => PopBackStackState(null, 0));
        }

        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            return PopBackStackState(name, flags);
        }

        internal bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopBackStackState(null, 0);
        }

        internal Fragment FindFragmentByTag(string tag)
        {
            if (tag == null)
            {
                return null;
            }
            return added.FindLast(f => f.FragmentTag == tag) ?? active.FindLast(f => f.FragmentTag == tag);
        }

        internal int Enqueue(FragmentTransaction t)
        {
            Enqueue(() => Execute(t));
            return t.AddedToBackStack ? backStack.Count : -1;
        }

        void Enqueue(Action action)
        {
            pending.Add(action);
            if (pending.Count == 1)
            {
                Android.App.Device.Post(() => ExecutePendingTransactions());
            }
        }

        internal bool ExecutePendingTransactions()
        {
            if (executing)
            {
                // A call made while transactions are already running just returns false here,
                // whereas the support library throws IllegalStateException on such recursive
                // entry.
                return false;
            }
            bool any = false;
            executing = true;
            try
            {
                while (pending.Count > 0)
                {
                    var action = pending[0];
                    pending.RemoveAt(0);
                    action();
                    any = true;
                }
            }
            finally
            {
                executing = false;
            }
            return any;
        }

        internal void Execute(FragmentTransaction t)
        {
            foreach (var op in t.Ops)
            {
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        op.Fragment.NextAnim = op.EnterAnim;
                        AddFragment(op.Fragment, op.ContainerId, op.Tag, t.Transition);
                        break;
                    case FragmentTransaction.OpKind.Replace:
                        op.Removed = added.FindAll(f => f.ContainerId == op.ContainerId && f != op.Fragment);
                        foreach (var old in op.Removed)
                        {
                            old.NextAnim = op.ExitAnim;
                            RemoveFragment(old, t.AddedToBackStack, t.Transition);
                        }
                        op.Fragment.NextAnim = op.EnterAnim;
                        AddFragment(op.Fragment, op.ContainerId, op.Tag, t.Transition);
                        break;
                    case FragmentTransaction.OpKind.Detach:
                        op.Fragment.NextAnim = op.ExitAnim;
                        DetachFragment(op.Fragment, t.Transition);
                        break;
                    case FragmentTransaction.OpKind.Attach:
                        op.Fragment.NextAnim = op.EnterAnim;
                        AttachFragment(op.Fragment, t.Transition);
                        break;
                }
            }
            if (t.AddedToBackStack)
            {
                backStack.Add(t);
            }
        }

        void Reverse(FragmentTransaction t)
        {
            int transit = ReverseTransit(t.Transition);
            for (int i = t.Ops.Count - 1; i >= 0; i--)
            {
                var op = t.Ops[i];
                switch (op.Kind)
                {
                    case FragmentTransaction.OpKind.Add:
                        op.Fragment.NextAnim = op.PopExitAnim;
                        RemoveFragment(op.Fragment, false, transit);
                        break;
                    case FragmentTransaction.OpKind.Replace:
                        op.Fragment.NextAnim = op.PopExitAnim;
                        RemoveFragment(op.Fragment, false, transit);
                        foreach (var old in op.Removed)
                        {
                            old.NextAnim = op.PopEnterAnim;
                            AddFragment(old, old.ContainerId, old.FragmentTag, transit);
                        }
                        break;
                    case FragmentTransaction.OpKind.Detach:
                        op.Fragment.NextAnim = op.PopEnterAnim;
                        AttachFragment(op.Fragment, transit);
                        break;
                    case FragmentTransaction.OpKind.Attach:
                        op.Fragment.NextAnim = op.PopExitAnim;
                        DetachFragment(op.Fragment, transit);
                        break;
                }
            }
        }

        static int ReverseTransit(int transit)
        {
            switch (transit)
            {
                case FragmentTransaction.TransitFragmentOpen:
                    return FragmentTransaction.TransitFragmentClose;
                case FragmentTransaction.TransitFragmentClose:
                    return FragmentTransaction.TransitFragmentOpen;
                default:
                    return transit;
            }
        }

        bool PopBackStackState(string name, int flags)
        {
            int index;
            if (name == null && (flags & PopBackStackInclusive) == 0)
            {
                index = backStack.Count - 2;
                if (backStack.Count == 0)
                {
                    return false;
                }
            }
            else
            {
                index = backStack.FindLastIndex(t => name != null && name == t.Name);
                if (index < 0)
                {
                    return false;
                }
                if ((flags & PopBackStackInclusive) != 0)
                {
                    index--;
                    while (index >= 0 && name == backStack[index].Name)
                    {
                        index--;
                    }
                }
            }
            if (index == backStack.Count - 1)
            {
                return false;
            }
            while (backStack.Count - 1 > index)
            {
                var t = backStack[backStack.Count - 1];
                backStack.RemoveAt(backStack.Count - 1);
                Reverse(t);
            }
            return true;
        }

        void AddFragment(Fragment f, int containerId, string tag, int transit)
        {
            if (!active.Contains(f))
            {
                active.Add(f);
            }
            // A fragment that is already in the added list is kept only once, and no error is
            // raised here, whereas the support library throws IllegalStateException for adding a
            // fragment that is already added.
            if (!added.Contains(f))
            {
                added.Add(f);
            }
            f.ContainerId = containerId;
            f.FragmentTag = tag ?? f.FragmentTag;
            f.Detached = false;
            f.KeptByBackStack = false;
            f.NextTransit = transit;
            MoveToState(f, State);
        }

        void RemoveFragment(Fragment f, bool keptByBackStack, int transit)
        {
            added.Remove(f);
            f.KeptByBackStack = keptByBackStack;
            f.NextTransit = transit;
            MoveToState(f, TargetState(f));
            if (!keptByBackStack && !f.Detached)
            {
                active.Remove(f);
            }
        }

        void DetachFragment(Fragment f, int transit)
        {
            if (f.Detached)
            {
                return;
            }
            f.Detached = true;
            added.Remove(f);
            f.NextTransit = transit;
            MoveToState(f, TargetState(f));
        }

        void AttachFragment(Fragment f, int transit)
        {
            if (!f.Detached)
            {
                return;
            }
            f.Detached = false;
            if (!added.Contains(f))
            {
                added.Add(f);
            }
            f.NextTransit = transit;
            MoveToState(f, State);
        }

        int TargetState(Fragment f)
        {
            if (added.Contains(f))
            {
                return State;
            }
            if (f.Detached || f.KeptByBackStack)
            {
                return System.Math.Min(State, Fragment.Created);
            }
            return Fragment.Initializing;
        }

        internal void DispatchState(int newState)
        {
            State = newState;
            foreach (var f in active.ToArray())
            {
                MoveToState(f, TargetState(f));
            }
        }

        ViewGroup FindContainer(Fragment f)
        {
            if (f.ContainerId == 0)
            {
                return null;
            }
            var container = parent != null ? parent.View?.FindViewById<ViewGroup>(f.ContainerId) : Host?.FindViewById<ViewGroup>(f.ContainerId);
            if (container == null)
            {
                throw new IllegalArgumentException("No view found for id 0x" + f.ContainerId.ToString("x") + " for fragment " + f.GetType().Name);
            }
            return container;
        }

        void MoveToState(Fragment f, int newState)
        {
            while (f.State < newState)
            {
                switch (f.State)
                {
                    case Fragment.Initializing:
                        f.Activity = Host;
                        f.FragmentManager = this;
                        f.State = Fragment.Created;
                        f.OnAttach(Host);
                        // Every lifecycle callback gets null for its saved state in this stub,
                        // whereas the library passes the bundle it saved for the fragment when
                        // restoring it.
                        f.OnCreate(null);
                        f.ChildManagerOrNull?.DispatchState(Fragment.Created);
                        break;
                    case Fragment.Created:
                        if (f.View == null)
                        {
                            var container = FindContainer(f);
                            var view = f.OnCreateView(LayoutInflater.From(Host), container, null);
                            f.View = view;
                            f.Container = container;
                            if (view != null)
                            {
                                if (container != null)
                                {
                                    var anim = f.OnCreateAnimation(f.NextTransit, true, f.NextAnim);
                                    container.AddView(view);
                                    if (anim != null)
                                    {
                                        view.StartAnimation(anim);
                                    }
                                }
                                f.OnViewCreated(view, null);
                            }
                        }
                        f.State = Fragment.ActivityCreated;
                        f.OnActivityCreated(null);
                        f.ChildManagerOrNull?.DispatchState(Fragment.ActivityCreated);
                        break;
                    case Fragment.ActivityCreated:
                        f.State = Fragment.Started;
                        f.OnStart();
                        f.ChildManagerOrNull?.DispatchState(Fragment.Started);
                        break;
                    case Fragment.Started:
                        f.State = Fragment.Resumed;
                        f.OnResume();
                        f.ChildManagerOrNull?.DispatchState(Fragment.Resumed);
                        break;
                    default:
                        return;
                }
            }
            while (f.State > newState)
            {
                switch (f.State)
                {
                    case Fragment.Resumed:
                        f.ChildManagerOrNull?.DispatchState(Fragment.Started);
                        f.OnPause();
                        f.State = Fragment.Started;
                        break;
                    case Fragment.Started:
                        f.ChildManagerOrNull?.DispatchState(Fragment.ActivityCreated);
                        f.OnStop();
                        f.State = Fragment.ActivityCreated;
                        break;
                    case Fragment.ActivityCreated:
                        f.ChildManagerOrNull?.DispatchState(Fragment.Created);
                        if (f.View != null)
                        {
                            f.OnDestroyView();
                            if (f.Container != null)
                            {
                                var anim = State > Fragment.Initializing ? f.OnCreateAnimation(f.NextTransit, false, f.NextAnim) : null;
                                if (anim != null)
                                {
                                    f.View.StartAnimation(anim);
                                }
                                // The view leaves its container right after its exit animation
                                // starts, whereas the support library keeps the view in the
                                // container until that animation ends.
                                f.Container.RemoveView(f.View);
                            }
                        }
                        f.View = null;
                        f.Container = null;
                        f.State = Fragment.Created;
                        break;
                    case Fragment.Created:
                        f.ChildManagerOrNull?.DispatchState(Fragment.Initializing);
                        f.OnDestroy();
                        f.OnDetach();
                        f.State = Fragment.Initializing;
                        f.ClearChildFragmentManager();
                        f.Activity = null;
                        f.FragmentManager = null;
                        break;
                    default:
                        return;
                }
            }
        }

        internal bool DispatchCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            bool show = false;
            foreach (var f in added.ToArray())
            {
                if (f.State >= Fragment.Created)
                {
                    if (f.HasOptionsMenu)
                    {
                        show = true;
                        f.OnCreateOptionsMenu(menu, inflater);
                    }
                    if (f.ChildManagerOrNull != null)
                    {
                        show |= f.ChildManagerOrNull.DispatchCreateOptionsMenu(menu, inflater);
                    }
                }
            }
            return show;
        }

        internal bool DispatchOptionsItemSelected(IMenuItem item)
        {
            foreach (var f in added.ToArray())
            {
                if (f.State >= Fragment.Created)
                {
                    if (f.HasOptionsMenu && f.OnOptionsItemSelected(item))
                    {
                        return true;
                    }
                    if (f.ChildManagerOrNull != null && f.ChildManagerOrNull.DispatchOptionsItemSelected(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    [Register("android/support/v4/app/FragmentTransaction", DoNotGenerateAcw = true)]
    public class FragmentTransaction : Java.Lang.Object
    {
        internal const int TransitFragmentOpen = 4097;
        internal const int TransitFragmentClose = 8194;
        public const int TransitFragmentFade = 4099;

        /// <summary>
        /// Only add, replace, detach and attach exist in this stub, whereas the library's
        /// transactions can also remove, show and hide fragments.
        /// </summary>
        internal enum OpKind
        {
            Add,
            Replace,
            Detach,
            Attach,
        }

        internal sealed class Op
        {
            public OpKind Kind;
            public int ContainerId;
            public Fragment Fragment;
            public string Tag;
            public int EnterAnim;
            public int ExitAnim;
            public int PopEnterAnim;
            public int PopExitAnim;
            public List<Fragment> Removed = new List<Fragment>();
        }

        readonly FragmentManager manager;
        int enterAnim;
        int exitAnim;
        int popEnterAnim;
        int popExitAnim;
        bool committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        internal List<Op> Ops { get; } = new List<Op>();

        internal string Name { get; private set; }

        internal bool AddedToBackStack { get; private set; }

        internal int Transition { get; private set; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

        internal FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => AddOp(OpKind.Add, containerViewId, fragment, tag);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            if (containerViewId == 0)
            {
                throw new IllegalArgumentException("Must use non-zero containerViewId");
            }
            return AddOp(OpKind.Replace, containerViewId, fragment, null);
        }

        internal FragmentTransaction Detach(Fragment fragment) => AddOp(OpKind.Detach, fragment.ContainerId, fragment, null);

        internal FragmentTransaction Attach(Fragment fragment) => AddOp(OpKind.Attach, fragment.ContainerId, fragment, null);

        public FragmentTransaction AddToBackStack(string name)
        {
            AddedToBackStack = true;
            Name = name;
            return this;
        }

        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit)
        {
            enterAnim = enter;
            exitAnim = exit;
            popEnterAnim = popEnter;
            popExitAnim = popExit;
            return this;
        }

        public FragmentTransaction SetTransition(int transit)
        {
            Transition = transit;
            return this;
        }

        public int Commit()
        {
            // No state-loss check is made here, whereas the library throws IllegalStateException
            // for a commit made after the activity has saved its instance state.
            MarkCommitted();
            return manager.Enqueue(this);
        }

        internal void CommitNow()
        {
            if (AddedToBackStack)
            {
                throw new IllegalStateException("This transaction is already being added to the back stack");
            }
            MarkCommitted();
            manager.Execute(this);
        }

        void MarkCommitted()
        {
            if (committed)
            {
                throw new IllegalStateException("commit already called");
            }
            committed = true;
        }

        FragmentTransaction AddOp(OpKind kind, int containerViewId, Fragment fragment, string tag)
        {
            Ops.Add(new Op
            {
                Kind = kind,
                ContainerId = containerViewId,
                Fragment = fragment,
                Tag = tag,
                EnterAnim = enterAnim,
                ExitAnim = exitAnim,
                PopEnterAnim = popEnterAnim,
                PopExitAnim = popExitAnim,
            });
            return this;
        }
    }

    [Register("android/support/v4/app/FragmentPagerAdapter", DoNotGenerateAcw = true)]
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager fragmentManager;
        FragmentTransaction curTransaction;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            fragmentManager = fm;
        }

        public abstract Fragment GetItem(int position);

        internal override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (curTransaction == null)
            {
                curTransaction = fragmentManager.BeginTransaction();
            }
            // The tag uses the position itself, whereas the library builds it from
            // GetItemId(position), which a subclass can override and which only defaults to the
            // position.
            string name = "android:switcher:" + container.Id + ":" + position;
            var fragment = fragmentManager.FindFragmentByTag(name);
            if (fragment != null)
            {
                curTransaction.Attach(fragment);
            }
            else
            {
                fragment = GetItem(position);
                curTransaction.Add(container.Id, fragment, name);
            }
            // Pages keep their menus here, so every added page with HasOptionsMenu contributes
            // menu items, whereas the library turns off menu visibility and the user-visible hint
            // for every page but the primary one.
            return fragment;
        }

        internal override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            if (curTransaction == null)
            {
                curTransaction = fragmentManager.BeginTransaction();
            }
            curTransaction.Detach((Fragment)obj);
        }

        internal override void FinishUpdate(ViewGroup container)
        {
            if (curTransaction != null)
            {
                var t = curTransaction;
                curTransaction = null;
                t.CommitNow();
            }
        }

        internal override bool IsViewFromObject(View view, Java.Lang.Object obj) => ((Fragment)obj).View == view;
    }
}

namespace Android.Support.V4.Content
{
    [Register("android/support/v4/content/ContextCompat", DoNotGenerateAcw = true)]
    public class ContextCompat : Java.Lang.Object
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }
}

namespace Android.Support.V4.Content.Res
{
    /// <summary>
    /// This stub has no members, whereas the library's ResourcesCompat offers static helpers such
    /// as GetDrawable and GetColor.
    /// </summary>
    [Register("android/support/v4/content/res/ResourcesCompat", DoNotGenerateAcw = true)]
    public sealed class ResourcesCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.View
{
    using View = global::Android.Views.View;

    [Register("android/support/v4/view/PagerAdapter", DoNotGenerateAcw = true)]
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual ICharSequence GetPageTitleFormatted(int position) => null;

        internal virtual void StartUpdate(ViewGroup container)
        {
        }

        internal abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

        internal abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj);

        internal virtual void FinishUpdate(ViewGroup container)
        {
        }

        internal abstract bool IsViewFromObject(View view, Java.Lang.Object obj);
    }

    [Register("android/support/v4/view/ViewPager", DoNotGenerateAcw = true)]
    public class ViewPager : ViewGroup
    {
        /// <summary>
        /// The limit is fixed at 1 here, so the current page and at most one page on each side are
        /// kept; the library's default is also 1, but SetOffscreenPageLimit can raise it.
        /// </summary>
        const int OffscreenPageLimit = 1;

        readonly List<IOnPageChangeListener> pageChangeListeners = new List<IOnPageChangeListener>();
        readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object>();
        PagerAdapter adapter;
        int currentItem;

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal event Action<ViewPager, PagerAdapter, PagerAdapter> AdapterChanged;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                var old = adapter;
                if (old != null)
                {
                    old.StartUpdate(this);
                    foreach (var item in items)
                    {
                        old.DestroyItem(this, item.Key, item.Value);
                    }
                    old.FinishUpdate(this);
                    items.Clear();
                    currentItem = 0;
                }
                adapter = value;
                Populate();
                AdapterChanged?.Invoke(this, old, value);
            }
        }

        public int CurrentItem => currentItem;

        // The view of the page that is on the screen, for the screen printer.
        internal View CurrentPageView
        {
            get
            {
                if (adapter == null || !items.TryGetValue(currentItem, out var obj))
                {
                    return null;
                }
                for (int i = 0; i < ChildCount; i++)
                {
                    if (adapter.IsViewFromObject(GetChildAt(i), obj))
                    {
                        return GetChildAt(i);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// smoothScroll is ignored here and the page changes at once, whereas the library can
        /// animate the scroll and reports scroll states and offsets to its listeners.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count <= 0)
            {
                return;
            }
            item = System.Math.Max(0, System.Math.Min(item, adapter.Count - 1));
            if (item == currentItem && items.Count != 0)
            {
                return;
            }
            bool changed = item != currentItem;
            currentItem = item;
            Populate();
            if (changed)
            {
                foreach (var listener in pageChangeListeners.ToArray())
                {
                    listener.OnPageSelected(item);
                }
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            pageChangeListeners.Add(listener);
        }

        void Populate()
        {
            if (adapter == null)
            {
                return;
            }
            int count = adapter.Count;
            adapter.StartUpdate(this);
            if (count > 0)
            {
                currentItem = System.Math.Max(0, System.Math.Min(currentItem, count - 1));
                int first = System.Math.Max(0, currentItem - OffscreenPageLimit);
                int last = System.Math.Min(count - 1, currentItem + OffscreenPageLimit);
                foreach (var position in new List<int>(items.Keys))
                {
                    if (position < first || position > last)
                    {
                        adapter.DestroyItem(this, position, items[position]);
                        items.Remove(position);
                    }
                }
                for (int position = first; position <= last; position++)
                {
                    if (!items.ContainsKey(position))
                    {
                        items[position] = adapter.InstantiateItem(this, position);
                    }
                }
            }
            adapter.FinishUpdate(this);
        }

        [Register("android/support/v4/view/ViewPager$OnPageChangeListener", DoNotGenerateAcw = true)]
        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);

            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);
        }
    }
}

namespace Android.Support.V4.Widget
{
    [Register("android/support/v4/widget/SwipeRefreshLayout", DoNotGenerateAcw = true)]
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        // The user's pull-to-refresh gesture (the device's `refresh <id>` command).
        internal void PerformRefresh()
        {
            if (Refreshing)
            {
                return;
            }
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}
