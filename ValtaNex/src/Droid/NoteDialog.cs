/*
 * Shows a dialog with an editable note, prefilled from the text given to NewInstance. When Save is
 * pressed, it hands the edited text back through INoteDialogListener and closes itself. It must be
 * created through NewInstance, because the note, listener and size live only in fields set there.
 * OnCreateView fills the views, and OnStart sizes the window.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;

namespace ValtaNex.Droid
{
	// Missing doc-strings
	#pragma warning disable CS1591

	public class NoteDialog : Android.App.DialogFragment
	{
		/// <summary>
		/// A value of -1 in either width or height means no size was given, and OnStart then leaves
		/// the outer layout at its own size.
		/// </summary>
		private int mWidth = -1;
		private int mHeight = -1;

		private string mNoteString;
		private LinearLayout mOuterLayout;
		private EditText mNote;
		private Button mSave;
		private INoteDialogListener mListener;

		public static NoteDialog NewInstance(string note, int width, int height, INoteDialogListener listener)
		{
			var f = new NoteDialog();

			f.mNoteString = note;
			f.mListener = listener;
			f.mWidth = width;
			f.mHeight = height;

			return f;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.dialog_note, container, false);

			Dialog.RequestWindowFeature(1);

			mOuterLayout = view.FindViewById<LinearLayout>(Resource.Id.outer_layout);
			mNote = view.FindViewById<EditText>(Resource.Id.note);
			mSave = view.FindViewById<Button>(Resource.Id.save);

			mNote.Text = mNoteString;

			mSave.Click += (object sender, System.EventArgs e) => {
				mListener.OnFinishEditNote(mNote.Text);
				Dismiss();
			};

			return view;
		}

		public override void OnStart()
		{
			base.OnStart();
			Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			if (mWidth != -1 && mHeight != -1)
			{
				mOuterLayout.LayoutParameters.Width = mWidth;
				mOuterLayout.LayoutParameters.Height = mHeight;
			}
		}

		public interface INoteDialogListener
		{
			void OnFinishEditNote(string note);
		}
	}
}
