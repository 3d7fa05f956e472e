/*
 * Caches the headline text view and the linear layout that holds a recipe section's text lines,
 * looked up once when the row view is created.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ValtaNex.Droid;

namespace ValtaNex.Droid
{
    public class ContentRecipeViewHolder : RecyclerView.ViewHolder
    {
        public TextView mHeadline { get; private set; }
        public LinearLayout mTexts { get; private set; }

        public ContentRecipeViewHolder(View itemView) : base(itemView)
        {
            mHeadline = itemView.FindViewById<TextView>(Resource.Id.recipe_content_headline);
            mTexts = itemView.FindViewById<LinearLayout>(Resource.Id.recipe_content_texts);
        }
    }
}
