/*
 * Records that the user gathered an ingredient, with an optional photo and note. The dialog opens
 * in its before-sank layout. The photo button opens the camera, and the picture is Base64-encoded
 * on return. The note button opens a NoteDialog that hands the text back through OnFinishEditNote.
 * Save hides the form, shows progress, and sends the ingredient ID, note, images and current
 * location through Datalayer, then switches to the after-sank layout.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Java.IO;
using ValtaNex.Models;

namespace ValtaNex.Droid
{
	// Missing doc-strings
	#pragma warning disable CS1591

	public class SankDialog : Android.App.DialogFragment, NoteDialog.INoteDialogListener
	{
		/// <summary>
		/// Only the camera is started for a result here, so this is the one code OnActivityResult
		/// checks.
		/// </summary>
		private readonly int REQUEST_CODE_CAMERA = 100;
		private LinearLayout mOuterLayout;
		private LinearLayout mBeforeSankLayout;
		private LinearLayout mAfterSankLayout;
		private Button mPhotoButton;
		private Button mNoteButton;
		private LinearLayout mProgress;
		private Action mFinishedAction;

		private Ingredient mIngredient;
		private File mFile;
		private File mDir;
		private string mBase64ImageString;
		private string mNoteString;

		public static SankDialog NewInstance(Ingredient ingredient, Action finishAction)
		{
			var f = new SankDialog();

			f.mIngredient = ingredient;
			f.mFinishedAction = finishAction;

			return f;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.dialog_sank, container, false);

			Dialog.RequestWindowFeature(1);

			mOuterLayout = view.FindViewById<LinearLayout>(Resource.Id.outer_layout);
			mBeforeSankLayout = view.FindViewById<LinearLayout>(Resource.Id.before_sank_layout);
			mAfterSankLayout = view.FindViewById<LinearLayout>(Resource.Id.after_sank_layout);
			mProgress = view.FindViewById<LinearLayout>(Resource.Id.progress);
			mPhotoButton = view.FindViewById<Button>(Resource.Id.sank_photo);
			mNoteButton = view.FindViewById<Button>(Resource.Id.sank_note);

			var saveButton = view.FindViewById<Button>(Resource.Id.save);
			var photoDone = view.FindViewById<Button>(Resource.Id.photo_done);
			var cancel = view.FindViewById<Button>(Resource.Id.cancel);


			mPhotoButton.Click += (object sender, System.EventArgs e) => {
				if (Utils.IsThereAnAppToTakePictures(Activity))
				{
					TakePicture();
				}
			};

			mNoteButton.Click += (object sender, System.EventArgs e) => {
				TakeNote();
			};

			saveButton.Click += (object sender, System.EventArgs e) => {
				Sank();
			};

			cancel.Click += (object sender, System.EventArgs e) => {
				Dismiss();
			};

			photoDone.Click += (object sender, System.EventArgs e) => {
				Dismiss();
			};

			return view;
		}

		public override void OnStart()
		{
			base.OnStart();
			Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			if (resultCode == Result.Ok)
			{
				if (requestCode == REQUEST_CODE_CAMERA)
				{
					// mFile still points at the path handed to the camera in TakePicture, so the
					// photo is encoded straight from that file before the button gets its check
					// mark.
					mBase64ImageString = Utils.PrepareFileForUpload(mFile);
					PictureTaken();
				}
			}
		}

		private void TakeNote()
		{
			var fragmentManager = Activity.FragmentManager;
			// Passes this dialog's measured size so the note dialog opens at the same width and
			// height, prefilled with the current note and reporting back to this dialog.
			var noteDialog = NoteDialog.NewInstance(mNoteString, mOuterLayout.MeasuredWidth, mOuterLayout.MeasuredHeight, this);
			noteDialog.Show(fragmentManager, "note_dialog");
		}

		private void PictureTaken()
		{
			mPhotoButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.green_check, 0);
		}

		private void NoteTaken()
		{
			// An empty note removes the check icon; any other text, even only spaces, shows it.
			if(mNoteString.Equals(""))
			{
				mNoteButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
			} else
			{
				mNoteButton.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.green_check, 0);
			}

		}

		private async System.Threading.Tasks.Task Sank()
		{
			mBeforeSankLayout.Visibility = ViewStates.Gone;
			mProgress.Visibility = ViewStates.Visible;

			try
			{
				string[] images;
				// An empty array, not null, is sent when no photo was taken.
				if (String.IsNullOrWhiteSpace(mBase64ImageString))
				{
					images = new string[] {};
				} 
				else
				{
					images = new string[] { mBase64ImageString };
				}

				await Datalayer.Instance.SankIngredient(mIngredient.ID, mNoteString, images, Utils.CurrentLocation);

				mProgress.Visibility = ViewStates.Gone;
				mAfterSankLayout.Visibility = ViewStates.Visible;

				// The user is reread after a successful save; a failure here still reaches the
				// catch blocks and dismisses the dialog.
				await Datalayer.Instance.GetUser();
			}
			catch (Datalayer.DatalayerException e)
			{
				Utils.handleInUi(e, Context);
				Dismiss();
			}
			catch (Java.Lang.Exception)
			{
				new CustomAlertDialog(Context, Context.Resources.GetString(Resource.String.dialog_error_title), Context.Resources.GetString(Resource.String.dialog_error_message), Context.Resources.GetString(Resource.String.ok), CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
				Dismiss();
			}
			finally
			{
				// Runs on success and on both handled failures, so the caller is notified however
				// Sank ends; any other exception still runs it before propagating.
				mFinishedAction();
			}
		}

		private void TakePicture()
		{
			CreateDirectoryForPictures();

			var intent = new Intent(MediaStore.ActionImageCapture);
			// A fixed format, as the culture's date text may hold slashes, spaces or colons.
			mFile = new File(mDir, String.Format("sanked_{0:yyyyMMdd_HHmmss}.jpg", DateTime.Now));
			intent.PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(mFile));
			StartActivityForResult(intent, REQUEST_CODE_CAMERA);
		}

		private void CreateDirectoryForPictures() 
		{
			// Photos go to a SankPhotos folder in the shared Pictures directory, created with its
			// parents on first use.
			mDir = new File(
				Android.OS.Environment.GetExternalStoragePublicDirectory(
					Android.OS.Environment.DirectoryPictures), "SankPhotos");
			if (!mDir.Exists())
			{
				mDir.Mkdirs();
			}
		}

		public void OnFinishEditNote(string note)
		{
			mNoteString = note;
			NoteTaken();
		}
	}
}
