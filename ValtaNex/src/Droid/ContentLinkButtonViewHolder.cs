/*
 * Holds one list row's button and forwards each click to the ButtonClick action, which the owner
 * can assign or replace at any time; with no action set, clicks do nothing.
 */
using System;

using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

namespace ValtaNex.Droid
{
    public class ContentLinkButtonViewHolder : RecyclerView.ViewHolder
    {
        public Button mButton { get; private set; }
        public Action ButtonClick { get; set; }
        public ContentLinkButtonViewHolder(View itemView) : base(itemView)
        {
            mButton = itemView.FindViewById<Button>(Resource.Id.button);
            mButton.Click += (a, b) =>
            {
                ButtonClick?.Invoke();
            };
        }
    }
}
