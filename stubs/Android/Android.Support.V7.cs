// Stand-in of the Android Support Library v7 (Android.Support.V7.App, .Widget, .Widget.Helper: AppCompat, RecyclerView, Toolbar) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.App
{
    using Toolbar = global::Android.Support.V7.Widget.Toolbar;

    /// <summary>
    /// Records the toolbar only: this stub wraps it in an ActionBar and never sets the toolbar's
    /// title, navigation icon or menu, which the real AppCompatActivity does.
    /// </summary>
    [Register("android/support/v7/app/AppCompatActivity", DoNotGenerateAcw = true)]
    public class AppCompatActivity : global::Android.Support.V4.App.FragmentActivity
    {
        ActionBar supportActionBar;

        public AppCompatActivity()
        {
        }

        public ActionBar SupportActionBar => supportActionBar;

        public void SetSupportActionBar(Toolbar toolbar)
        {
            supportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        }
    }

    [Register("android/support/v7/app/ActionBar", DoNotGenerateAcw = true)]
    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Toolbar toolbar)
        {
            Toolbar = toolbar;
        }

        internal Toolbar Toolbar { get; }

        internal bool ShowTitle { get; private set; } = true;

        internal bool HomeAsUp { get; private set; }

        internal int HomeAsUpIndicator { get; private set; }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
            ShowTitle = showTitle;
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
        }

        public void SetHomeAsUpIndicator(int resId)
        {
            HomeAsUpIndicator = resId;
        }
    }
}

namespace Android.Support.V7.Widget
{
    [Register("android/support/v7/widget/Toolbar", DoNotGenerateAcw = true)]
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/support/v7/widget/RecyclerView", DoNotGenerateAcw = true)]
    public class RecyclerView : ViewGroup
    {
        public const int NoId = -1;
        internal const int NoPosition = -1;

        readonly List<ItemDecoration> itemDecorations = new List<ItemDecoration>();
        readonly List<ViewHolder> holders = new List<ViewHolder>();
        Adapter adapter;
        LayoutManager layout;
        bool layoutRequested;

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool NestedScrollingEnabled { get; set; } = true;

        // The bound rows in adapter order, for the screen printer and `tap <id> <n>`.
        internal IList<ViewHolder> Holders => holders;

        public void SetAdapter(Adapter adapter)
        {
            if (this.adapter != null)
            {
                this.adapter.Observers.Remove(this);
            }
            RemoveAllViews();
            holders.Clear();
            this.adapter = adapter;
            if (adapter != null)
            {
                adapter.Observers.Add(this);
            }
            RequestItemsLayout();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            if (this.layout != null)
            {
                this.layout.RecyclerView = null;
            }
            this.layout = layout;
            if (layout != null)
            {
                layout.RecyclerView = this;
            }
            RequestItemsLayout();
        }

        public void AddItemDecoration(ItemDecoration decor)
        {
            // Only kept in a list in this stub. Nothing draws the decoration or offsets rows by
            // it, unlike the real RecyclerView, which does both.
            itemDecorations.Add(decor);
        }

        public void ScrollToPosition(int position)
        {
            layout?.ScrollToPosition(position);
        }

        internal int ItemCount => adapter?.ItemCount ?? 0;

        // Like requestLayout: the rows are laid out once on the next turn of the UI loop.
        internal void RequestItemsLayout()
        {
            if (layoutRequested)
            {
                return;
            }
            layoutRequested = true;
            Android.App.Device.Post(LayoutItems);
        }

        void LayoutItems()
        {
            layoutRequested = false;
            if (adapter == null || layout == null)
            {
                return;
            }
            var scrap = new Dictionary<int, Queue<ViewHolder>>();
            foreach (var old in holders)
            {
                if (!scrap.TryGetValue(old.ItemViewType, out var queue))
                {
                    scrap[old.ItemViewType] = queue = new Queue<ViewHolder>();
                }
                queue.Enqueue(old);
            }
            RemoveAllViews();
            holders.Clear();
            int count = adapter.ItemCount;
            // Creates and binds a holder for every adapter position, and all of them are attached.
            // The real RecyclerView binds only the rows that fit on screen, plus a small cache.
            for (int position = 0; position < count; position++)
            {
                int viewType = adapter.GetItemViewType(position);
                ViewHolder holder;
                if (scrap.TryGetValue(viewType, out var queue) && queue.Count > 0)
                {
                    holder = queue.Dequeue();
                }
                else
                {
                    holder = adapter.OnCreateViewHolder(this, viewType);
                    if (holder.ItemView.Parent != null)
                    {
                        throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created.");
                    }
                    holder.ItemViewType = viewType;
                }
                holder.Position = position;
                holder.ItemId = adapter.HasStableIds ? adapter.GetItemId(position) : NoId;
                adapter.OnBindViewHolder(holder, position);
                AddView(holder.ItemView);
                holders.Add(holder);
            }
        }

        [Register("android/support/v7/widget/RecyclerView$Adapter", DoNotGenerateAcw = true)]
        public abstract class Adapter : Java.Lang.Object
        {
            internal List<RecyclerView> Observers { get; } = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            /// <summary>
            /// A plain setter in this stub. The real setHasStableIds throws IllegalStateException
            /// once the adapter has registered observers.
            /// </summary>
            public bool HasStableIds { get; set; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoId;

            public void NotifyDataSetChanged()
            {
                foreach (var observer in Observers.ToArray())
                {
                    observer.RequestItemsLayout();
                }
            }
        }

        [Register("android/support/v7/widget/RecyclerView$ViewHolder", DoNotGenerateAcw = true)]
        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                if (itemView == null)
                {
                    throw new Java.Lang.IllegalArgumentException("itemView may not be null");
                }
                ItemView = itemView;
            }

            public View ItemView { get; }

            internal int Position { get; set; } = NoPosition;

            public int AdapterPosition => Position;

            internal int ItemViewType { get; set; }

            internal long ItemId { get; set; } = NoId;
        }

        [Register("android/support/v7/widget/RecyclerView$LayoutManager", DoNotGenerateAcw = true)]
        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            internal abstract void ScrollToPosition(int position);
        }

        [Register("android/support/v7/widget/RecyclerView$ItemDecoration", DoNotGenerateAcw = true)]
        public abstract class ItemDecoration : Java.Lang.Object
        {
        }
    }

    [Register("android/support/v7/widget/LinearLayoutManager", DoNotGenerateAcw = true)]
    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        int firstPosition;

        public LinearLayoutManager(Context context)
        {
        }

        public int Orientation { get; set; } = Vertical;

        public int FindFirstVisibleItemPosition()
        {
            int count = RecyclerView?.ItemCount ?? 0;
            // The result is the last scroll target, clamped to the item count, with no measuring.
            // For example, after ScrollToPosition(10) with 4 items it gives 3.
            return count == 0 ? RecyclerView.NoPosition : System.Math.Min(firstPosition, count - 1);
        }

        public void ScrollToPositionWithOffset(int position, int offset)
        {
            // The offset is ignored in this stub. The real method places the row that many pixels
            // from the start edge.
            ScrollToPosition(position);
        }

        internal override void ScrollToPosition(int position)
        {
            firstPosition = System.Math.Max(0, position);
        }
    }

    [Register("android/support/v7/widget/DividerItemDecoration", DoNotGenerateAcw = true)]
    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public DividerItemDecoration(Context context, int orientation)
        {
            Orientation = orientation;
        }

        internal int Orientation { get; }

        internal Drawable Drawable { get; private set; }

        public void SetDrawable(Drawable drawable)
        {
            if (drawable == null)
            {
                throw new Java.Lang.IllegalArgumentException("Drawable cannot be null.");
            }
            Drawable = drawable;
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    /// <summary>
    /// Empty in this stub. It has no Callback, no AttachToRecyclerView and no swipe or drag
    /// handling, which the real ItemTouchHelper provides.
    /// </summary>
    [Register("android/support/v7/widget/helper/ItemTouchHelper", DoNotGenerateAcw = true)]
    public class ItemTouchHelper : global::Android.Support.V7.Widget.RecyclerView.ItemDecoration
    {
    }
}
