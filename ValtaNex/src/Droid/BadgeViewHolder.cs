using Android.Graphics;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
    /// <summary>
    /// View holder used for badges. See badgeAdapter.cs for more
    /// </summary>
    
    public class BadgeViewHolder : RecyclerView.ViewHolder
    {
        public ImageView Badge { get; private set; }
        public ImageView Check { get; private set; }
        public TextView Name { get; private set; }
        public TextView Description { get; private set; }
        public TextView Date { get; private set; }

        /// <summary>
        /// FindViewByIdOrNull makes a layout without any of these views fail at construction, not at
        /// binding.
        /// </summary>
        public BadgeViewHolder(View itemView)
            : base(itemView)
        {
            Name = Utils.FindViewByIdOrNull<TextView>(itemView, Resource.Id.name);
            Description = Utils.FindViewByIdOrNull<TextView>(itemView, Resource.Id.description);
            Date = Utils.FindViewByIdOrNull<TextView>(itemView, Resource.Id.date);
            Badge = Utils.FindViewByIdOrNull<ImageView>(itemView, Resource.Id.badge);
            Check = Utils.FindViewByIdOrNull<ImageView>(itemView, Resource.Id.check);
            Check.SetImageResource(Resource.Drawable.check);
        }
    }
}
