/*
 * Lets the signed-in user view and edit their name, email, password and profile photo, and log
 * out. The user is read from Database on resume and whenever Database reports a UserInfo change.
 * Edits are sent through Datalayer.UpdateUser, either from the save menu item or right after a new
 * photo is chosen. A photo comes from the camera, written to a file this fragment names, or from
 * the gallery; OnActivityResult decodes it, and SavePhoto resizes it, stores a local copy and
 * keeps a Base64 form for upload. mFile is shared between these steps and must point at the photo
 * before SavePhoto runs.
 */
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using ValtaNex.Models;
using Java.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace ValtaNex.Droid
{

	// Missing doc-strings
	#pragma warning disable CS1591

	public class ProfileSettingsFragment : BaseNavigationFragment, PhotoSelectDialog.IPhotoSelectDialogListener
	{
		/// <summary>
		/// Tells OnActivityResult which picker returned, so the two codes must differ.
		/// </summary>
		private readonly int REQUEST_CODE_CAMERA = 100;
		private readonly int REQUEST_CODE_GALLERY = 200;

		private ImageView mImage;
		private TextView mName;

		private EditText mEditName;
		private EditText mEditEmail;
		private EditText mEditPassword;

		/// <summary>
		/// Photo picked in this session; when set, Refresh shows it instead of loading the remote
		/// avatar.
		/// </summary>
		private Bitmap mImageTaken;
		private UserInfo mUserInfo;

		private Java.IO.File mFile;
		private Java.IO.File mDir;
		/// <summary>
		/// Stays null until a photo is chosen; UpdateInfo sends null for the image while it is
		/// empty or blank.
		/// </summary>
		private string mBase64ImageString;

		/// <summary>
		/// Runs on every Database update but refreshes only when UserInfo was among the updated
		/// types.
		/// </summary>
		private async void Instance_UpdatedWithTypes(Database db, Database.DatabaseUpdatedEventArgs e)
		{
			if (e == null || !e.WasTypeUpdated<UserInfo>())
			{
				return;
			}

			await Refresh();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Added here and removed in OnDestroy, so the Database singleton holds this handler
			// only for the fragment's lifetime.
			Database.Instance.UpdatedWithTypes += Instance_UpdatedWithTypes;
			HasOptionsMenu = true;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			Database.Instance.UpdatedWithTypes -= Instance_UpdatedWithTypes;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.fragment_profile_settings, container, false);

			mImage = view.FindViewById<ImageView>(Resource.Id.ingredient_image);
			mName = view.FindViewById<TextView>(Resource.Id.profile_name);
			mEditName = view.FindViewById<EditText>(Resource.Id.profile_name_field);
			mEditEmail = view.FindViewById<EditText>(Resource.Id.profile_email_field);
			mEditPassword = view.FindViewById<EditText>(Resource.Id.profile_password_field);

			var sankLogOut = view.FindViewById<Button>(Resource.Id.profile_logout_btn);
			var changeProfileImage = view.FindViewById<TextView>(Resource.Id.change_profile_image);

			mImage.SetImageResource(Resource.Drawable.icon_profile_placeholder);
			mImage.Click += delegate (object sender, System.EventArgs e)
			{
				if (Utils.HasProfileImage(mUserInfo))
				{
					new ImageDialog(Context, mUserInfo.Data.Avatar).Show();
				}
			};

			// Logging out first asks for confirmation. The splash screen then starts with
			// ClearTask and NewTask, so the back stack holding this page is dropped.
			sankLogOut.Click += async delegate (object sender, EventArgs e)
			{
				var dialog = new CustomConfirmDialog(Activity, Resources.GetString(Resource.String.profile_log_out_dialog_title), Resources.GetString(Resource.String.profile_log_out_dialog_success));
				var confirm = await dialog.Confirm();

				if (!confirm) { return; }

				await Datalayer.Instance.LogOut();

				var intent = new Intent(Activity, typeof(SplashActivity));
				intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
				StartActivity(intent);
			};

			// Click on the change profile image to open up image selection options
			changeProfileImage.Click += delegate (object sender, EventArgs e) {
				// Photo options are offered only when some app can take pictures; otherwise the
				// tap does nothing.
				if (Utils.IsThereAnAppToTakePictures(Activity))
				{
					new PhotoSelectDialog(Activity, GetString(Resource.String.profile_photo_options_title), GetString(Resource.String.profile_photo_options_message), this).Show();
				}
			};

			// Toggle password hint on focus change
			mEditPassword.FocusChange += delegate (object sender, View.FocusChangeEventArgs args) {
				// Refresh never fills the password field, so while unfocused the masked hint
				// stands in for the unseen password.
				if (args.HasFocus) // Focused
				{
					mEditPassword.Hint = "";
				} else
				{
					mEditPassword.Hint = "********";
				}
			};

			return view;
		}

		public override async void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// Cancelled pickers are ignored. For the camera, the photo is read from mFile, the
			// path handed to the camera in TakePicture. For the gallery, mFile is first pointed at
			// the picked image's real path, since SavePhoto reads orientation and upload data from
			// that file.
			if (resultCode == (int)Android.App.Result.Ok) {
				Bitmap bitmap;

				if (requestCode == REQUEST_CODE_CAMERA)
				{
					bitmap = BitmapFactory.DecodeFile(mFile.Path);

					await SavePhoto(bitmap);
				}
				else if (requestCode == REQUEST_CODE_GALLERY)
				{
					mFile = new Java.IO.File(Utils.GetRealPathFromURI(Activity, data.Data));
					bitmap = MediaStore.Images.Media.GetBitmap(Activity.ContentResolver, data.Data);

					await SavePhoto(bitmap);
				}
			}
		}

		private async Task SavePhoto(Bitmap bitmap)
		{
			// Fits the photo within 1080 by 1080 using the orientation read from mFile.
			bitmap = Utils.ResizeBitmap(bitmap, 1080, 1080, Utils.GetOrientation(mFile));

			// get userinfo
			mUserInfo = mUserInfo ?? await Database.Instance.GetUser();
			if (mUserInfo != null) {
				// Convert image to byte array
				var stream = new MemoryStream();
				bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
				var bytes = stream.ToArray();

				// Remove previous image if there was any
				var rc = new RemoteContentDownloadHelper();
				// The new JPEG, at quality 100, is saved under the file name taken from the
				// current avatar URL, replacing the old local file at that name.
				await rc.DeleteFileFromUrl(mUserInfo.Data.Avatar);
				// Get image name from URL
				var imageName = rc.ExtractFilenameFromUrl(mUserInfo.Data.Avatar);

				// Save new image and overwrite it if there was an old one
				await rc.SaveFileToDisk(bytes, imageName);
			}

			// encode image for upload
			mBase64ImageString = Utils.PrepareFileForUpload(mFile);

			// save image
			mImageTaken = bitmap;

			// Update profile info
			await UpdateInfo();
		}

		private void TakePicture()
		{		
			CreateDirectoryForPictures();

			var intent = new Intent(MediaStore.ActionImageCapture);
			// A fixed format, as the culture's date text may hold slashes and colons.
			mFile = new Java.IO.File(mDir, string.Format("profile_{0:yyyyMMdd_HHmmss}.jpg", System.DateTime.Now));
			// The camera writes its result to mFile's location, and OnActivityResult decodes that
			// file rather than reading image data from the returned intent.
			intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(mFile));
			StartActivityForResult(intent, REQUEST_CODE_CAMERA);
		}

		private void CreateDirectoryForPictures()
		{
			// Photos go to a ProfilePhotos folder in the shared Pictures directory; Mkdirs also
			// creates missing parent folders.
			mDir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "ProfilePhotos");
			if (!mDir.Exists())
			{
				mDir.Mkdirs();
			}
		}

		public override void OnPause()
		{
			base.OnPause();

			// Announces a UserInfo change when the page is left, so subscribers, this fragment
			// included, reload the user.
			Database.Instance.NotifyTypesUpdated(new HashSet<System.Type> { typeof(UserInfo) });
		}

		public override async void OnResume()
		{
			base.OnResume();
			// A Datalayer error is shown to the user; any other failure while refreshing is caught
			// and not shown.
			try
			{
				await Refresh();
			}
			catch (Datalayer.DatalayerException e)
			{
				Utils.handleInUi(e, Activity);
			}
			catch (Exception)
			{

			}
		}

		public async Task Refresh()
		{
			// get userinfo, afresh each time, so an update shows the new name, email and avatar
			mUserInfo = await Database.Instance.GetUser();
			// A page left while the user was read is no longer added, and has nothing left to fill.
			if (mUserInfo != null && IsAdded)
			{
				mName.Text = mUserInfo.Data.Name;
				mEditName.Text = mUserInfo.Data.Name;
				mEditEmail.Text = mUserInfo.Data.Email;

				// A photo chosen this session takes precedence over the remote avatar URL.
				if (mImageTaken == null)
				{
					await Utils.LoadRemoteImageUrl(mImage, Context, mUserInfo.Data.Avatar, ContextCompat.GetDrawable(Context, Resource.Drawable.icon_profile_placeholder));
				}
				else {
					mImage.SetImageBitmap(mImageTaken);
				}
			}
		}

		/// <summary>
		/// Called from the save menu item and after each new photo, sending name, email, password
		/// and optional photo in one request.
		/// </summary>
		public async Task UpdateInfo()
		{
			try
			{
				// Clear edittext focus
				mEditName.ClearFocus();
				mEditEmail.ClearFocus();
				mEditPassword.ClearFocus();

				// Show dialog
				AndroidHUD.AndHUD.Shared.Show(Context, Resources.GetString(Resource.String.progress_saving), -1, AndroidHUD.MaskType.Clear, null, null, true, null);

				string base64Image = (string.IsNullOrWhiteSpace(mBase64ImageString)) ? null : mBase64ImageString;

				// Update userdata
				await Datalayer.Instance.UpdateUser(mEditName.Text, mEditEmail.Text, mEditPassword.Text, base64Image);

				// Get new data
				mUserInfo = null;
				await Datalayer.Instance.GetUser();

				AndroidHUD.AndHUD.Shared.ShowSuccess(Context, Resources.GetString(Resource.String.progress_success), AndroidHUD.MaskType.Clear, System.TimeSpan.FromSeconds(2));
			}
			catch (Datalayer.DatalayerException e)
			{
				Utils.DismissDialogs(Activity);
				Utils.handleInUi(e, Context);
			}
			catch (Java.Lang.Exception)
			{
				Utils.DismissDialogs(Activity);
				new CustomAlertDialog(Context, Context.Resources.GetString(Resource.String.dialog_error_title), Context.Resources.GetString(Resource.String.dialog_error_message), Context.Resources.GetString(Resource.String.ok), CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
			}
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			menu.Clear();
			inflater.Inflate(Resource.Menu.profile_settings_activity, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == Resource.Id.profile_save)
			{
				// Returning false lets normal menu handling continue after the save starts.
				UpdateInfo();
			}

			return false;
		}

		public override string GetFragmentTitle(Context c)
		{
			return c.GetString(Resource.String.fragment_title_profile_settings);
		}

		// Actions when choosing photo options
		public void OnCameraSelected()
		{
			TakePicture();
		}

		/// <summary>
		/// Opens the system picker for images in external storage; the chosen image's URI returns
		/// in OnActivityResult as data.Data.
		/// </summary>
		public void OnGallerySelected()
		{
			Intent intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
			StartActivityForResult(intent, REQUEST_CODE_GALLERY);
		}
	}
}
