/*
 * Shows one gathered item: its ingredient's title, when it was gathered, its note, a photo and,
 * when it has a location, a small fixed map with a marker. OnCreateView starts UpdateView, which
 * looks up the ingredient in Database and fills the views. Nothing is filled when the ingredient
 * is not found. The map fragment is added only after the location check, and OnMapReady places the
 * marker once that map is ready.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Java.Lang;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using ValtaNex.Models;
using static ValtaNex.UserInfo.UserInfoData;

namespace ValtaNex.Droid
{
	// Missing doc-strings
	#pragma warning disable CS1591

	public class SankDetailsFragment : BaseNavigationFragment, IOnMapReadyCallback
	{
		private SankedItem mSankedItem;

		private MapFragment mMapFragment;

		private TextView mTitle;
		private TextView mSankDate;
		private ImageView mImage;
		private LinearLayout mMapLayout;
		private LinearLayout mNoteLayout;
		private TextView mNote;
		private TextView mHereYouGathered;

		public static SankDetailsFragment NewInstance(SankedItem sankedItem)
		{
			var f = new SankDetailsFragment();

			// The item is held only in a field, not in fragment arguments; MainActivity lets the
			// system recreate no fragment.
			f.mSankedItem = sankedItem;

			return f;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_sank_details, container, false);

			mTitle = view.FindViewById<TextView>(Resource.Id.ingredient_title);
			mSankDate = view.FindViewById<TextView>(Resource.Id.sank_date);
			mImage = view.FindViewById<ImageView>(Resource.Id.ingredient_image);
			mMapLayout = view.FindViewById<LinearLayout>(Resource.Id.map_layout);
			mNoteLayout = view.FindViewById<LinearLayout>(Resource.Id.note_layout);
			mNote = Utils.FindViewByIdOrNull<TextView>(view, Resource.Id.note);
			mHereYouGathered = Utils.FindViewByIdOrNull<TextView>(view, Resource.Id.here_you_gathered_tea);

			HasOptionsMenu = true;

			UpdateView();

			return view;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			menu.Clear();
			inflater.Inflate(Resource.Menu.sank_details_activity, menu);
		}

		public void OnMapReady(GoogleMap googleMap)
		{
			var markerOptions = new MarkerOptions();
			markerOptions.SetPosition(new LatLng(mSankedItem.Location.Latitude, mSankedItem.Location.Longitude));
			markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.icon));

			googleMap.AddMarker(markerOptions);
		}

		private async System.Threading.Tasks.Task UpdateView()
		{
			var ingredient = await Database.Instance.GetIngredient(mSankedItem.IngredientID);

			// Any result that is not an Ingredient, including null, leaves the layout as inflated.
			if (ingredient is Ingredient mIngredient)
			{
				mTitle.Text = mIngredient.Title;
				mSankDate.Text = Resources.GetString(Resource.String.gathered) + " " + TimeHelper.TimestampToDate(mSankedItem.Timestamp);

				// The note section stays hidden unless the note has visible text.
				if (!string.IsNullOrWhiteSpace(mSankedItem.Note))
				{
					mNote.Text = mSankedItem.Note;
					mNoteLayout.Visibility = ViewStates.Visible;
				}

				// The item's own photo is preferred; without one, the ingredient's teaser image is
				// shown.
				if (!string.IsNullOrWhiteSpace(mSankedItem.Image))
				{
					await Utils.LoadRemoteImageUrl(mImage, Context, mSankedItem.Image);
				}
				else
				{
					await Utils.LoadRemoteImageUrl(mImage, Context, mIngredient.TeaserImage);
				}
				// A latitude or longitude of exactly 0 counts as no location, so the map stays
				// hidden; for example, (0, 12.5) shows no map.
				if (mSankedItem.Location != null && mSankedItem.Location.Latitude != 0 && mSankedItem.Location.Longitude != 0)
				{
					mHereYouGathered.Text = string.Format(Resources.GetString(Resource.String.here_you_gathered_tea_x), mIngredient.Title);
					mMapLayout.Visibility = ViewStates.Visible;
					// The camera is fixed at zoom 16 with no tilt or bearing, and every gesture is
					// off, so the map is a static preview.
					var options = new GoogleMapOptions()
						.InvokeCamera(new CameraPosition(new LatLng(mSankedItem.Location.Latitude, mSankedItem.Location.Longitude), 16, 0, 0))
						.InvokeScrollGesturesEnabled(false)
						.InvokeZoomGesturesEnabled(false)
						.InvokeRotateGesturesEnabled(false)
						.InvokeTiltGesturesEnabled(false);
					mMapFragment = MapFragment.NewInstance(options);

					// The map goes into the map_fragment container through the activity's fragment
					// manager, and GetMapAsync later calls OnMapReady on this fragment.
					var transaction = ((Android.App.Activity)Activity).FragmentManager.BeginTransaction();
					transaction.Add(Resource.Id.map_fragment, mMapFragment);
					transaction.Commit();

					mMapFragment.GetMapAsync(this);
				}
			}
		}

		public override string GetFragmentTitle(Context c)
		{
			return c.GetString(Resource.String.gathered);
		}
	}
}
