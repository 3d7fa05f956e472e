// Stand-in of Android.Views (views, view groups, the inflater, menus and windows) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterHorizontal = 1,
        CenterVertical = 16,
        Center = 17,
        Start = 8388611,
        End = 8388613,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        AdjustResize = 16,
        AdjustPan = 32,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 1024,
        KeepScreenOn = 128,
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = -2147483648,
    }

    [Register("android/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper(Context @base) : base(@base)
        {
        }
    }

    [Register("android/view/View", DoNotGenerateAcw = true)]
    public partial class View : Java.Lang.Object
    {
        ViewStates visibility;
        ViewGroup.LayoutParams layoutParameters;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public Context Context { get; internal set; }

        public int Id { get; set; } = -1;

        public virtual ViewStates Visibility
        {
            get => visibility;
            set => visibility = value;
        }

        public IViewParent Parent { get; internal set; }

        public Java.Lang.Object Tag { get; set; }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParameters;
            set => layoutParameters = value;
        }

        public virtual bool Enabled { get; set; } = true;

        public float Alpha { get; set; } = 1f;

        public bool Selected { get; set; }

        public bool HasFocus { get; private set; }

        /// <summary>
        /// Stays 0 unless a subclass sets it. No measure pass runs in this stub, whereas Android
        /// fills it in during measure.
        /// </summary>
        public int MeasuredWidth { get; protected set; }

        public int MeasuredHeight { get; protected set; }

        public int MinimumHeight { get; set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public Drawable Background { get; set; }

        public Android.Views.Animations.Animation Animation { get; private set; }

        public event EventHandler Click;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        public View FindViewById(int id) => FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public virtual bool PerformClick()
        {
            if (Click == null)
            {
                return false;
            }
            Click(this, EventArgs.Empty);
            return true;
        }

        internal bool HasClickHandler => Click != null;

        public void ClearFocus()
        {
            SetFocus(false);
        }

        internal void SetFocus(bool focus)
        {
            if (HasFocus == focus)
            {
                return;
            }
            HasFocus = focus;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, focus));
        }

        public void SetBackgroundColor(Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetMinimumHeight(int minHeight)
        {
            MinimumHeight = minHeight;
        }

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            // This stub only stores the animation, and nothing ever runs it. On Android the view
            // plays it and Animation is cleared once it ends.
            Animation = animation;
        }

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus)
            {
                Handled = handled;
                HasFocus = hasFocus;
            }

            public bool Handled { get; set; }

            public bool HasFocus { get; }
        }
    }

    public interface IViewParent : IJavaObject
    {
    }

    [Register("android/view/ViewGroup", DoNotGenerateAcw = true)]
    public partial class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child)
        {
            AddView(child, -1);
        }

        public virtual void AddView(View child, int index)
        {
            AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        }

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
            {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = @params;
            child.Parent = this;
            if (index < 0 || index > children.Count)
            {
                children.Add(child);
            }
            else
            {
                children.Insert(index, child);
            }
        }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in children)
            {
                c.Parent = null;
            }
            children.Clear();
        }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override View FindViewTraversal(int id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (var c in children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null)
                {
                    return v;
                }
            }
            return null;
        }

        [Register("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw = true)]
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    [Register("android/view/ViewPropertyAnimator", DoNotGenerateAcw = true)]
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View view;
        float? alpha;

        internal ViewPropertyAnimator(View view)
        {
            this.view = view;
        }

        public ViewPropertyAnimator Alpha(float value)
        {
            alpha = value;
            // Each call posts a jump straight to the final alpha on the next turn of the UI loop.
            // SetDuration and SetInterpolator are ignored, and the listener gets start and then
            // end with a null animator. The real animator changes the value gradually over the set
            // duration, starting it on the next frame.
            Device.Post(Run);
            return this;
        }

        public ViewPropertyAnimator SetDuration(long duration) => this;

        /// <summary>
        /// Does nothing in this stub. The work is already posted by Alpha, whereas the real Start
        /// begins the animation immediately.
        /// </summary>
        public void Start()
        {
        }

        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator interpolator) => this;

        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener listener)
        {
            Listener = listener;
            return this;
        }

        internal Android.Animation.Animator.IAnimatorListener Listener { get; private set; }

        void Run()
        {
            Listener?.OnAnimationStart(null);
            if (alpha.HasValue)
            {
                view.Alpha = alpha.Value;
            }
            Listener?.OnAnimationEnd(null);
        }
    }

    [Register("android/view/LayoutInflater", DoNotGenerateAcw = true)]
    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        protected LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public virtual View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Device.Inflate(context, resource);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }

    public interface IMenu : IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        void Clear();
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        Drawable Icon { get; }
    }

    // The menu the device hands to OnCreateOptionsMenu.
    public sealed class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> items = new List<MenuItem>();

        public int Size() => items.Count;

        public IMenuItem GetItem(int index) => items[index];

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            // The groupId and order arguments are dropped here, so items stay in the order they
            // were added. A real menu sorts its items by order and tracks groups.
            var item = new MenuItem(itemId) { Title = title };
            items.Add(item);
            return item;
        }

        public void Clear()
        {
            items.Clear();
        }
    }

    public sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId)
        {
            ItemId = itemId;
        }

        public int ItemId { get; }

        public string Title { get; set; }

        public string TitleFormatted => Title;

        public Drawable Icon { get; private set; }

        public IMenuItem SetIcon(int iconRes)
        {
            Icon = Device.Resources.GetDrawable(iconRes);
            return this;
        }

        public IMenuItem SetIcon(Drawable icon)
        {
            Icon = icon;
            return this;
        }

    }

    [Register("android/view/MenuInflater", DoNotGenerateAcw = true)]
    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;

        public MenuInflater(Context context)
        {
            this.context = context;
        }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            Device.InflateMenu(context, menuRes, menu);
        }
    }

    [Register("android/view/Window", DoNotGenerateAcw = true)]
    public class Window : Java.Lang.Object
    {
        readonly Context context;
        readonly FrameContent decor;

        internal Window(Context context)
        {
            this.context = context;
            decor = new FrameContent(context);
        }

        public int StatusBarColor { get; private set; }

        public WindowManagerFlags Flags { get; private set; }

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        internal View ContentView => decor.ChildCount > 0 ? decor.GetChildAt(0) : null;

        public void SetContentView(View view)
        {
            decor.RemoveAllViews();
            if (view != null)
            {
                decor.AddView(view);
            }
        }

        public T FindViewById<T>(int id) where T : View => decor.FindViewById<T>(id);

        public void SetLayout(int width, int height)
        {
            Attributes.Width = width;
            Attributes.Height = height;
        }

        public void SetStatusBarColor(Color color)
        {
            StatusBarColor = color.ToArgb();
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        sealed class FrameContent : ViewGroup
        {
            public FrameContent(Context context) : base(context)
            {
            }
        }
    }

    [Register("android/view/WindowManager$LayoutParams", DoNotGenerateAcw = true)]
    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    [Register("android/view/KeyEvent", DoNotGenerateAcw = true)]
    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    public interface ISurfaceHolder : IJavaObject
    {
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public interface ISurfaceHolderCallback : IJavaObject
    {
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceChanged(ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    [Register("android/view/SurfaceView", DoNotGenerateAcw = true)]
    public class SurfaceView : View
    {
        readonly SurfaceHolder holder;

        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            holder = new SurfaceHolder();
        }

        public ISurfaceHolder Holder => holder;

        sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
        {
            readonly List<ISurfaceHolderCallback> callbacks = new List<ISurfaceHolderCallback>();

            public void AddCallback(ISurfaceHolderCallback callback)
            {
                callbacks.Add(callback);
                // SurfaceCreated is posted for every added callback even though no drawing surface
                // exists. It is skipped only if the callback is no longer in the list when the
                // post runs. SurfaceChanged and SurfaceDestroyed are never called, unlike on
                // Android, which follows surfaceCreated with surfaceChanged once the surface
                // exists.
                Device.Post(() =>
                {
                    if (callbacks.Contains(callback))
                    {
                        callback.SurfaceCreated(this);
                    }
                });
            }
        }
    }
}
