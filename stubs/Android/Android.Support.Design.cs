// Stand-in of the Android Design Support Library (Android.Support.Design.Widget: TabLayout, CoordinatorLayout) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    /// <summary>
    /// This stub is only a plain ViewGroup, while the library's CoordinatorLayout also lays out its
    /// children and runs their behaviors, such as scrolling and anchoring.
    /// </summary>
    [Register("android/support/design/widget/CoordinatorLayout", DoNotGenerateAcw = true)]
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/support/design/widget/TabLayout", DoNotGenerateAcw = true)]
    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> tabs = new List<Tab>();
        readonly LinearLayout tabStrip;
        ViewPager viewPager;
        PageChangeListener pageChangeListener;
        Tab selectedTab;

        public TabLayout(Context context) : base(context)
        {
            tabStrip = new LinearLayout(context);
            AddView(tabStrip);
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            tabStrip = new LinearLayout(context);
            AddView(tabStrip);
        }

        // The tabs and the selected one, for the screen printer and `tab <id> <n>`.
        internal IList<Tab> Tabs => tabs;

        internal int SelectedTabPosition => selectedTab?.Position ?? -1;

        public Tab GetTabAt(int index) => index < 0 || index >= tabs.Count ? null : tabs[index];

        public void SetupWithViewPager(ViewPager viewPager)
        {
            if (this.viewPager != null)
            {
                this.viewPager.AdapterChanged -= OnAdapterChanged;
                // The old listener stays in the old pager's list and is only muted through
                // Detached, whereas the support library removes it from that pager.
                if (pageChangeListener != null)
                {
                    pageChangeListener.Detached = true;
                }
            }
            this.viewPager = viewPager;
            if (viewPager == null)
            {
                RemoveAllTabs();
                return;
            }
            pageChangeListener = new PageChangeListener(this);
            viewPager.AddOnPageChangeListener(pageChangeListener);
            viewPager.AdapterChanged += OnAdapterChanged;
            PopulateFromPagerAdapter();
        }

        void OnAdapterChanged(ViewPager pager, PagerAdapter oldAdapter, PagerAdapter newAdapter)
        {
            if (pager == viewPager)
            {
                PopulateFromPagerAdapter();
            }
        }

        void PopulateFromPagerAdapter()
        {
            RemoveAllTabs();
            var adapter = viewPager?.Adapter;
            if (adapter == null)
            {
                return;
            }
            int count = adapter.Count;
            for (int i = 0; i < count; i++)
            {
                var tab = new Tab(this, tabs.Count);
                tab.SetText(adapter.GetPageTitleFormatted(i)?.ToString());
                tabs.Add(tab);
                tabStrip.AddView(tab.TabView);
            }
            if (count > 0)
            {
                SelectTab(GetTabAt(viewPager.CurrentItem), false);
            }
        }

        void RemoveAllTabs()
        {
            tabStrip.RemoveAllViews();
            tabs.Clear();
            selectedTab = null;
        }

        // Selects the tab; on a tap (updatePager) it also moves the pager to its page.
        internal void SelectTab(Tab tab, bool updatePager)
        {
            if (tab == null)
            {
                return;
            }
            if (selectedTab != null)
            {
                selectedTab.TabView.Selected = false;
            }
            selectedTab = tab;
            tab.TabView.Selected = true;
            if (updatePager && viewPager != null && viewPager.CurrentItem != tab.Position)
            {
                viewPager.SetCurrentItem(tab.Position, true);
            }
        }

        [Register("android/support/design/widget/TabLayout$Tab", DoNotGenerateAcw = true)]
        public sealed class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            readonly TextView textView;
            readonly ImageView iconView;
            View customView;

            internal Tab(TabLayout parent, int position)
            {
                this.parent = parent;
                Position = position;
                TabView = new LinearLayout(parent.Context);
                iconView = new ImageView(parent.Context) { Visibility = ViewStates.Gone };
                textView = new TextView(parent.Context);
                TabView.AddView(iconView);
                TabView.AddView(textView);
            }

            internal int Position { get; }

            internal LinearLayout TabView { get; }

            public string Text { get; private set; }

            internal void SetText(string text)
            {
                Text = text;
                textView.Text = text;
            }

            public Tab SetCustomView(View view)
            {
                if (customView != null)
                {
                    TabView.RemoveView(customView);
                }
                customView = view;
                if (view != null)
                {
                    (view.Parent as ViewGroup)?.RemoveView(view);
                    TabView.AddView(view);
                }
                textView.Visibility = view == null ? ViewStates.Visible : ViewStates.Gone;
                return this;
            }

            internal void Select()
            {
                parent.SelectTab(this, true);
            }
        }

        sealed class PageChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            readonly TabLayout tabLayout;

            public PageChangeListener(TabLayout tabLayout)
            {
                this.tabLayout = tabLayout;
            }

            public bool Detached { get; set; }

            public void OnPageScrollStateChanged(int state)
            {
            }

            /// <summary>
            /// This method and OnPageScrollStateChanged are empty in this stub, while the library's
            /// listener moves the tab indicator and strip as the pages scroll.
            /// </summary>
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public void OnPageSelected(int position)
            {
                if (!Detached)
                {
                    tabLayout.SelectTab(tabLayout.GetTabAt(position), false);
                }
            }
        }
    }
}
