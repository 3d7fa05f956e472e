/*
 * Holds the views of one sanked-item row and forwards taps. The remove button calls the remove
 * handler, and the click layout calls the open handler, each with the row's current SankedItem.
 * The handlers are wired once in the constructor. SankedItem is read at click time, so a recycled
 * holder reports the item it is bound to now.
 */
using System;
using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using static ValtaNex.UserInfo;

namespace ValtaNex.Droid
{

    /// <summary>
    /// View holder used for sanked items. See sankedItemAdapter.cs for more
    /// </summary>

    public class SankedItemViewHolder : RecyclerView.ViewHolder
    {
        private ImageButton mRemoveButton;

        /// <summary>
        /// Either handler may be null, and a tap is then ignored.
        /// </summary>
        private Action<UserInfoData.SankedItem> mRemoveClickHandler;
        private Action<UserInfoData.SankedItem> mOpenClickHandler;

        /// <summary>
        /// Must be assigned when the row is bound. Both click handlers read it at tap time.
        /// </summary>
        public UserInfoData.SankedItem SankedItem { get; set; }

        public LinearLayout ClickLayout { get; private set; }
        public ImageView Image { get; private set; }
        public TextView Name { get; private set; }
        public TextView Date { get; private set; }

        public SankedItemViewHolder(View itemView, Action<UserInfoData.SankedItem> openClickHandler, Action<UserInfoData.SankedItem> removeClickHandler)
            : base(itemView)
        {
         
            ClickLayout = itemView.FindViewById<LinearLayout>(Resource.Id.click_layout);
            Image = itemView.FindViewById<ImageView>(Resource.Id.image);
            Name = itemView.FindViewById<TextView>(Resource.Id.name);
            Date = itemView.FindViewById<TextView>(Resource.Id.date);

            mRemoveButton = itemView.FindViewById<ImageButton>(Resource.Id.remove_button);

            mOpenClickHandler = openClickHandler;
            mRemoveClickHandler = removeClickHandler;

            // Reads SankedItem at the moment of the click, not when the handler was attached.
            mRemoveButton.Click += delegate {
                if (mRemoveClickHandler != null)
                    mRemoveClickHandler(SankedItem);
            };

            ClickLayout.Click += delegate {
                if (mOpenClickHandler != null)
                    mOpenClickHandler(SankedItem);
            };
        }
    }
}
