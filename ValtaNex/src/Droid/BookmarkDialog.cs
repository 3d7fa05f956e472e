/*
 * Flips the bookmark state of one bookmarkable item and shows the outcome in a dialog. NewInstance
 * stores the item and a callback. OnCreateView finds the views and starts Bookmark, which asks the
 * data layer for the current state, creates or deletes the bookmark, then swaps the progress bar
 * for the result layout. On a handled error it shows a message and dismisses instead, and the
 * callback runs either way.
 */
using System;

using Android.OS;
using Android.Views;
using Android.Widget;

namespace ValtaNex.Droid
{
	// Missing doc-strings
	#pragma warning disable CS1591

	public class BookmarkDialog : Android.App.DialogFragment
	{
		/// <summary>
		/// Set only in NewInstance and read by Bookmark, so the dialog has to be created through
		/// that method.
		/// </summary>
		private IBookmarkable mBookmarkable;

		private ProgressBar mProgress;
		private LinearLayout mBookmarkSuccessLayout;
		private TextView mSuccessTitle;
		private TextView mSuccessText;
		/// <summary>
		/// Invoked in Bookmark's finally block without a null check, so callers must pass a
		/// callback.
		/// </summary>
		private Action mFinishedAction;

		public static BookmarkDialog NewInstance(IBookmarkable bookmarkable, Action finishAction)
		{
			var f = new BookmarkDialog();

			f.mBookmarkable = bookmarkable;
			f.mFinishedAction = finishAction;

			return f;
		}

		public override void OnStart()
		{
			base.OnStart();
			// Set in OnStart, once the dialog's window exists, so the dialog spans the full width
			// and fits its content's height.
			Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.dialog_bookmark, container, false);

			// Feature 1 removes the title bar; it is requested before the content is shown.
			Dialog.RequestWindowFeature(1);

			mProgress = view.FindViewById<ProgressBar>(Resource.Id.progress);
			mBookmarkSuccessLayout = view.FindViewById<LinearLayout>(Resource.Id.bookmark_success_layout);
			mSuccessTitle = view.FindViewById<TextView>(Resource.Id.bookmark_success_title);
			mSuccessText = view.FindViewById<TextView>(Resource.Id.bookmark_success_text);

			var done = view.FindViewById<Button>(Resource.Id.done);
			// Done only dismisses; the finished callback has already run from Bookmark.
			done.Click += (object sender, System.EventArgs e) => {
				Dismiss();
			};


			// Starts straight away; the dialog acts as a toggle, so opening it flips the bookmark
			// state.
			Bookmark();

			return view;
		}

		/// <summary>
		/// async void: exceptions not caught below are not seen by callers.
		/// </summary>
		public async void Bookmark()
		{
			try
			{
				// The current state decides the direction: false leads to create, true to delete.
				var isBookmarked = await Datalayer.Instance.IsBookmarked(mBookmarkable);

				if (!isBookmarked)
				{
					await Datalayer.Instance.CreateBookmark(mBookmarkable);

					// Success text depends on the type: ingredients get their own text, every
					// other bookmarkable gets the recipe text.
					if (mBookmarkable is ValtaNex.Models.Ingredient)
					{
						mSuccessText.Text = Resources.GetString(Resource.String.desired_ingredient_save_success_text);
					} else
					{
						mSuccessText.Text = Resources.GetString(Resource.String.desired_recipe_save_success_text);
					}
					// The spinner gives way to the result only after the data-layer call returns.
					mProgress.Visibility = ViewStates.Gone;
					mBookmarkSuccessLayout.Visibility = ViewStates.Visible;
				} else
				{
					await Datalayer.Instance.DeleteBookmark(mBookmarkable);

					// Only the delete path sets the title; the create path keeps the layout's
					// default title.
					mSuccessTitle.Text = Resources.GetString(Resource.String.desired_ingredient_delete_title);
					if (mBookmarkable is ValtaNex.Models.Ingredient)
					{
						mSuccessText.Text = Resources.GetString(Resource.String.desired_ingredient_delete_text);
					}
					else
					{
						mSuccessText.Text = Resources.GetString(Resource.String.desired_recipe_delete_text);
					}
					mProgress.Visibility = ViewStates.Gone;
					mBookmarkSuccessLayout.Visibility = ViewStates.Visible;
				}
			}
			catch (Datalayer.DatalayerException e)
			{
				// Data-layer errors go to the shared handler, while Java exceptions get a generic
				// alert; both then close the dialog.
				Utils.handleInUi(e, Context);
				Dismiss();
			}
			catch (Java.Lang.Exception)
			{
				new CustomAlertDialog(Context, Context.Resources.GetString(Resource.String.dialog_error_title), Context.Resources.GetString(Resource.String.dialog_error_message), Context.Resources.GetString(Resource.String.ok), CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
				Dismiss();
			} finally
			{
				// Runs after success and after each caught error, so the caller learns the toggle
				// ended either way.
				mFinishedAction();
			}

		}
	}
}
