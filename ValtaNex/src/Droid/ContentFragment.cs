/*
 * Shows a list of content blocks in a vertical RecyclerView, passing the list given at
 * construction to a ContentAdapter and reporting the title given at construction as the fragment's
 * title. Both values are held in fields, not in fragment arguments. When the last block is a
 * WarningContentBlock, the recycler view's padding is cleared.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using ValtaNex.Droid;
using ValtaNex.Models;
using System.Collections.Generic;
using System.Linq;
using Android.Util;
using Android.App;
using Android.Content;

namespace ValtaNex.Droid
{
    public class ContentFragment : BaseNavigationFragment
    {
        private string mTitle;
        private List<IContentBlock> mContent;

        private RecyclerView mRecyclerView;
        private RecyclerView.LayoutManager mLayoutManager;

        /// <summary>
        /// content must be non-null because OnCreateView reads its Count. title may be null, as
        /// RecipeFragment passes it.
        /// </summary>
        public ContentFragment(List<IContentBlock> content, string title) : base()
        {
            mTitle = title;
            mContent = content;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
        }
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View root = inflater.Inflate(Resource.Layout.fragment_content, container, false);

            mRecyclerView = root.FindViewById<RecyclerView>(Resource.Id.content_recycler_view);
            mLayoutManager = new LinearLayoutManager(Context);
            mRecyclerView.SetLayoutManager(mLayoutManager);

            // special content case - a content panel ending with a warning message gets no padding
            if (mContent.Count != 0)
            {
                // Last() cannot fail here, because the Count check above rules out an empty list.
                IContentBlock endingBlock = mContent.Last();
                if (endingBlock is WarningContentBlock)
                {
                    mRecyclerView.SetPadding(0, 0, 0, 0);
                }
            }

            // A new adapter is built each time the view is created, so a recreated view shows the
            // list as it stands at that moment.
            ContentAdapter adapter = new ContentAdapter(mContent, Context);
            mRecyclerView.SetAdapter(adapter);

            return root;
        }

        public override string GetFragmentTitle(Context activity)
        {
            return mTitle;
        }
    }
}
