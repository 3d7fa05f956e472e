/*
 * Binds a list of badges to RecyclerView rows. Every row shows the badge's name and description.
 * An earned badge gets a coloured image, a check mark and its earned date, and an unearned one
 * gets a grey image with the check and date hidden. Item ids come from each badge's ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ValtaNex.Models;
using static ValtaNex.UserInfo;

namespace ValtaNex.Droid
{
    ///<summary>
    /// Adapter for badges list. Used in the badges tab of ProfileFragment
    /// </summary>

    public class BadgeAdapter : RecyclerView.Adapter
    {
        private Context mContext;

        /// <summary>
        /// Can be replaced by the caller. Assigning a new list does not notify the RecyclerView by
        /// itself.
        /// </summary>
        public IList<UserInfoData.Badge> List { get; set; }

        public BadgeAdapter(Context context)
            : base()
        {
            List = new List<UserInfoData.Badge>();
            mContext = context;
        }

        public override int ItemCount
        {
            get
            {
                return List
                    .Count();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The holder is always one made by OnCreateViewHolder, so the cast yields a
            // BadgeViewHolder.
            var holderCasted = (holder as BadgeViewHolder);
            UserInfoData.Badge badge = List[position];

            holderCasted.Name.Text = badge.Name;
            holderCasted.Description.Text = badge.Description;

            //If user has badge check badge or set gray
            if (badge.UserHasBadge)
            {
                holderCasted.Badge.SetImageResource(Resource.Drawable.badge_color);
                holderCasted.Check.Visibility = ViewStates.Visible;
                holderCasted.Date.Text = TimeHelper.TimestampToDate(badge.Timestamp);
                holderCasted.Date.Visibility = ViewStates.Visible;
            }
            else
            {
                // Every field is reset here because holders are recycled. Without this, a check
                // mark and date left from an earned badge would show on an unearned row.
                holderCasted.Badge.SetImageResource(Resource.Drawable.badge_gray);
                holderCasted.Check.Visibility = ViewStates.Gone;
                holderCasted.Date.Text = "";
                holderCasted.Date.Visibility = ViewStates.Gone;
            }

        }

        public override long GetItemId(int position)
        {
            // The badge ID serves as the row's id, which lets RecyclerView match rows across list
            // changes when stable ids are enabled.
            return List[position].ID;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new BadgeViewHolder(LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.ListItemBadge, parent, false));
        }

    }
}
