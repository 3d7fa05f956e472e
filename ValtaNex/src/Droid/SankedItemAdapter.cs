/*
 * Binds saved items, each paired with its ingredient, to rows showing an image, the ingredient
 * title and the saved date. The list is a public property that callers replace or fill, and the
 * open and remove handlers are handed to every row holder when it is created. Binding awaits a
 * remote image load before it fills the text fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using ValtaNex.Helpers;

namespace ValtaNex.Droid
{
	public class SankedItemAdapter : RecyclerView.Adapter
	{

		private Context mContext;
		private Action<UserInfo.UserInfoData.SankedItem> mOpenClickHandler;
        private Action<UserInfo.UserInfoData.SankedItem> mRemoveClickHandler;

		public IList<Tuple<UserInfo.UserInfoData.SankedItem, Models.Ingredient>> List { get; set; }

		public SankedItemAdapter(Context context, Action<UserInfo.UserInfoData.SankedItem> openClickHandler, Action<UserInfo.UserInfoData.SankedItem> removeClickHandler)
		{
			List = new List<Tuple<UserInfo.UserInfoData.SankedItem, Models.Ingredient>>();

			mContext = context;
			mOpenClickHandler = openClickHandler;
            mRemoveClickHandler = removeClickHandler;
		}

		public override int ItemCount => List.Count();

		public override async void OnBindViewHolder (RecyclerView.ViewHolder holder, int position)
		{
			SankedItemViewHolder vh = holder as SankedItemViewHolder;

			var tuple = List[position];
			var sankedItem = tuple.Item1;
			var ingredient = tuple.Item2;

			vh.SankedItem = sankedItem;
			
            // Set image
            if (!String.IsNullOrWhiteSpace(sankedItem.Image))
            {
                // The saved item's own image wins over the ingredient's profile image; when
                // neither exists, the image is cleared.
                await vh.Image.LoadRemoteImageUrl(mContext, sankedItem.Image);
            }
            else if (!String.IsNullOrWhiteSpace(ingredient.ProfileImage))
            {
                await vh.Image.LoadRemoteImageUrl(mContext, ingredient.ProfileImage);
			}
			else
			{
                vh.Image.SetImageURI(null);
			}

			// A holder given another item while the image loaded is left to that item's bind.
			if (vh.SankedItem != sankedItem)
			{
				return;
			}

			// Name
			vh.Name.Text = ingredient.Title;

            // Date
            vh.Date.Text = TimeHelper.TimestampToDate(sankedItem.Timestamp);
		}

		public override long GetItemId(int position)
		{
			// Row ids are the saved items' SankId values, so two rows with the same SankId share
			// an id.
			return List[position].Item1.SankId;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder (ViewGroup parent, int viewType)
		{
			View view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_sanked, parent, false);

			return new SankedItemViewHolder(view, mOpenClickHandler, mRemoveClickHandler);
		}
	}
}
