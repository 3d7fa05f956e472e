/*
 * Shows one event's image, title, date, description and a details line, with a button that opens
 * the event link in a WebViewFragment. NewInstance creates the fragment with its event.
 * OnCreateView finds the views and then calls Refresh to fill them. The web view is pushed through
 * the hosting activity's MainCallback.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValtaNex.Models;
using Android.Graphics;

namespace ValtaNex.Droid
{
    public class EventFragment : BaseNavigationFragment
    {
        MainCallback mCallback;
        Event mEvent;

        ImageView mImage;
        TextView mTitle;
        TextView mDate;
        TextView mDescription;
        TextView mDetails;
        Button mButton;

        /// <summary>
        /// The event is held only in a field, not in arguments; MainActivity lets the system
        /// recreate no fragment.
        /// </summary>
        public static EventFragment NewInstance(Event e)
        {
            return new EventFragment { mEvent = e };
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // The hosting activity must implement MainCallback, or this cast throws.
            mCallback = (MainCallback)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View v = inflater.Inflate(Resource.Layout.fragment_event, container, false);

            mImage = v.FindViewById<ImageView>(Resource.Id.image);
            mTitle = v.FindViewById<TextView>(Resource.Id.title);
            mDate = v.FindViewById<TextView>(Resource.Id.date);
            mDescription = v.FindViewById<TextView>(Resource.Id.teaser);
            mButton = v.FindViewById<Button>(Resource.Id.button);
            mDetails = v.FindViewById<TextView>(Resource.Id.eventDetails);

            mButton.Click += (sender, e) =>
             {
                 // The click handler reads mEvent at click time, so it opens the link of the event
                 // this fragment was created with.
                 mCallback.AddFragmentToStack(new WebViewFragment(mEvent.Link));
             };
            Refresh();

            return v;
        }

        private async void Refresh()
        {
            mTitle.Text = mEvent.Title;
            // Time is a Unix timestamp, which TimeHelper converts to a short date here and to a
            // long date for the details line.
            mDate.Text = TimeHelper.DateTimeToFormattedDate(TimeHelper.UnixTimestampToDateTime(mEvent.Time));
            mDescription.Text = mEvent.Description;
            string details = TimeHelper.DateTimeToFormattedLongDate(TimeHelper.UnixTimestampToDateTime(mEvent.Time));
            details += " · ";
            // The details line is the long date, a dot separator, then either the free label or
            // the lowercased price label followed by the full price and " ,-". For example, a
            // FullPrice of 250 ends the line with "250 ,-". Only free events change the button
            // text.
            if (mEvent.IsFree)
            {
                mButton.Text = Resources.GetString(Resource.String.book_free_seat);
                details += Resources.GetString(Resource.String.free);
            }
            else
            {
                details += Resources.GetString(Resource.String.price).ToLower() + " " + mEvent.FullPrice + " ,-";
            }
            mDetails.Text = details;

            // All text is set first, so the remote image loads last and may appear after the rest
            // of the view is shown.
            await Utils.LoadRemoteImageUrl(mImage, Activity, mEvent.Image);
        }

        public override string GetFragmentTitle(Context c)
        {
            return c.GetString(Resource.String.event_title);
        }
    }

}
