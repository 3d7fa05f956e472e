/*
 * Click callback for recycler list rows, passing the row's item together with its view holder.
 */
using Android.Support.V7.Widget;

namespace ValtaNex.Droid
{
    public interface RecyclerViewOnItemClickedListener<T>
    {
        void OnItemClicked(T item, RecyclerView.ViewHolder holder);
    }
}
