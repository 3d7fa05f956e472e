/*
 * Shows a player for one audio item and keeps it in step with AudioPlayerService, which does the
 * actual playback. InitUI fetches the file from the item's URL and reads its duration, then shows
 * either the player or a not-available message. Taps and seek-bar releases go to the service as
 * intents. The service broadcasts playing state and progress back, and the nested receiver applies
 * them to the fragment through the static mInstance. Progress is a permille (0–1000) that is
 * scaled to the waveform clips' 0–10000 level.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ValtaNex.Models;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Media;
using Java.IO;
using Java.Nio;
using Java.Nio.Channels;
using Java.Lang;

namespace ValtaNex.Droid
{
    public class AudioPlayerFragment : Android.Support.V4.App.Fragment, SeekBar.IOnSeekBarChangeListener
    {
        /// <summary>
        /// Static handle to the fragment whose view was created last. The nested receiver is a
        /// separate object and reaches the fragment's views and file only through this field.
        /// </summary>
        public static AudioPlayerFragment mInstance;

        /// <summary>
        /// Set only by newInstance. OnCreateView reads Transcript from it and InitUI reads Url, so
        /// both need it to be set first.
        /// </summary>
        private RenvezaPlaceAudio mAudio;

        private RelativeLayout mPlayerLayout;
        private ProgressBar mProgress;
        private LinearLayout mButtonLayout;
        private ImageView mPlayPause;
        private TextView mPosition;
        private TextView mDuration;
        private TextView mFileNotAvailable;

        private AudioBroadcastReceiver receiver;

        /// <summary>
        /// Null until InitUI resolves it, and it stays null when the download fails. The receiver
        /// compares broadcast paths against it.
        /// </summary>
        private Java.IO.File mAudioFile;
        private ClipDrawable mSoundwaveWhiteClip;
        private ClipDrawable mSoundwaveBackgroundClip;
        private SeekBar mSeekBar;
        /// <summary>
        /// Whole seconds, truncated from the millisecond metadata: 95800 ms gives 95.
        /// </summary>
        private int mDurationInSeconds;
        /// <summary>
        /// True from touch start to touch release. While it is true, service broadcasts do not move
        /// the waveform.
        /// </summary>
        private bool mSeekBarInteracting;

        // Seekbar is scaled from 0 - 1000, this is to get an extra precision from the soundwave
        const int SeekBarMax = 1000;

        public static AudioPlayerFragment newInstance(RenvezaPlaceAudio audio)
        {
            return new AudioPlayerFragment { mAudio = audio };
        }

        [BroadcastReceiver(Enabled = true, Exported = false)]
        [IntentFilter(new string[] { "valtanex.droid.AudioBroadcastReceiver" })]
        public class AudioBroadcastReceiver : BroadcastReceiver
        {
            // Reads the extras FILEPATH, IS_PLAYING, PERMILLE_PLAYED and POSITION from the service
            // broadcast.
            public override void OnReceive(Context context, Intent intent)
            {
                string filepath = intent.GetStringExtra("FILEPATH");

                // Broadcasts carry the path of the file being played, and are ignored unless it is
                // this fragment's file; while that file is loading, or failed to load, there is none.
                if (mInstance.mAudioFile != null && mInstance.mAudioFile.Path.Equals(filepath))
                {
                    if (intent.GetBooleanExtra("IS_PLAYING", false))
                        mInstance.mPlayPause.SetImageResource(Resource.Drawable.Generic_pause);
                    else
                        mInstance.mPlayPause.SetImageResource(Resource.Drawable.Generic_play);

                    // -1 marks a missing extra. The waveform updates only when both values are
                    // present, and force is false so that a drag in progress is not overwritten.
                    int permillePlayed = intent.GetIntExtra("PERMILLE_PLAYED", -1);
                    int position = intent.GetIntExtra("POSITION", -1);

                    if (permillePlayed != -1 && position != -1)
                        mInstance.UpdateSeekBar(permillePlayed, position, false);
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.AudioPlayer, container, false);

            mProgress = view.FindViewById<ProgressBar>(Resource.Id.progress);
            mPlayerLayout = view.FindViewById<RelativeLayout>(Resource.Id.player_layout);
            mButtonLayout = view.FindViewById<LinearLayout>(Resource.Id.button_layout);
            mPlayPause = view.FindViewById<ImageView>(Resource.Id.button_play);
            TextView transcript = view.FindViewById<TextView>(Resource.Id.transcript);
            mPosition = view.FindViewById<TextView>(Resource.Id.position);
            mDuration = view.FindViewById<TextView>(Resource.Id.duration);
            mFileNotAvailable = view.FindViewById<TextView>(Resource.Id.file_not_available);

            mSeekBar = view.FindViewById<SeekBar>(Resource.Id.seekBar);
            mSeekBar.SetOnSeekBarChangeListener(this);
            // The thumb is made invisible because the waveform clips show progress instead.
            mSeekBar.Thumb.Mutate().SetAlpha(0); // Hide the thumb
            mSeekBar.Max = SeekBarMax; // Is scaled from 0 - 1000

            ImageView waveForeground = view.FindViewById<ImageView>(Resource.Id.waveFormForeground);
            mSoundwaveWhiteClip = (ClipDrawable)waveForeground.Drawable;

            ImageView waveBackground = view.FindViewById<ImageView>(Resource.Id.waveFormBackground);
            mSoundwaveBackgroundClip = (ClipDrawable)waveBackground.Drawable;

            if (string.IsNullOrWhiteSpace(mAudio.Transcript))
                transcript.Visibility = ViewStates.Gone;

            transcript.Click += delegate
            {
                new CustomAlertDialog(Context, Resources.GetString(Resource.String.place_audio_transcript), mAudio.Transcript, Resources.GetString(Resource.String.close), CustomAlertDialog.CustomAlertDialogTextAlign.Left)
                    .Show();
            };

            // Asks the service to toggle play or pause for this file. The icon changes only when
            // the service's reply broadcast arrives.
            mButtonLayout.Click += delegate
            {
                Intent audioIntent = new Intent(AudioPlayerService.ActionPlayPause);
                audioIntent.PutExtra("FILEPATH", mAudioFile.Path);

                // Restricts the intent to this app's package, so the service is resolved inside
                // the app.
                audioIntent.SetPackage(Activity.PackageName);
                Activity.StartService(audioIntent);
            };

            // Must be set before OnResume registers the receiver, because OnReceive dereferences
            // mInstance.
            mInstance = this;

            receiver = new AudioBroadcastReceiver();

            // Not awaited, so the view returns at once with the progress spinner showing, and
            // InitUI swaps the views later.
            InitUI();

            return view;
        }

        public async System.Threading.Tasks.Task InitUI()
        {
            mAudioFile = await RemoteContentHelper.GetFileFromUrl(mAudio.Url);

            if (mAudioFile != null)
            {
                MediaMetadataRetriever meta = new MediaMetadataRetriever();
                Android.Net.Uri uri = Android.Net.Uri.Parse(mAudioFile.Path);
                meta.SetDataSource(Context, uri);
                // The file counts as available only when the HasAudio metadata reads "yes".
                // Anything else falls through to the not-available message.
                bool audioExists = "yes".Equals(meta.ExtractMetadata(MetadataKey.HasAudio));

                if (audioExists)
                {
                    string durationString = meta.ExtractMetadata(MetadataKey.Duration);
                    meta.Release();
                    mDurationInSeconds = int.Parse(durationString) / 1000;
                    mDuration.Text = TimeHelper.SecondsToMMSS(mDurationInSeconds);

                    mProgress.Visibility = ViewStates.Gone;
                    mPlayerLayout.Visibility = ViewStates.Visible;
                    // Returning here skips the fallback below, which hides the spinner and shows
                    // the not-available text.
                    return;
                }
                meta.Release();
            }

            mProgress.Visibility = ViewStates.Gone;
            mFileNotAvailable.Visibility = ViewStates.Visible;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Registered on resume and unregistered on pause, so broadcasts update the view only
            // while the fragment is in the foreground.
            Activity.RegisterReceiver(receiver, new IntentFilter("valtanex.droid.AudioBroadcastReceiver"));
        }

        public override void OnPause()
        {
            base.OnPause();

            // Tells the service to destroy, so playback ends when the fragment is paused.
            Intent audioIntent = new Intent(AudioPlayerService.ActionDestroy);
            audioIntent.SetPackage(Activity.PackageName);
            Activity.StartService(audioIntent);

            Activity.UnregisterReceiver(receiver);
        }

        /// <summary>
        /// permille runs 0–1000 and positionInSeconds is shown as MM:SS. force is true only for the
        /// user's own drags.
        /// </summary>
        private void UpdateSeekBar(int permille, int positionInSeconds, bool force)
        {
            // If there has been interaction with the seekBar, update position without the service's broadcasts overwriting it.
            if(mSeekBarInteracting & force || !mSeekBarInteracting)
            {
                // Level is 0-10000 is the designed input range for the drawable
                int progress = permille * 10;
                // Both clips get the same level. For example, permille 250 gives level 2500, which
                // reveals a quarter of the waveform.
                mSoundwaveWhiteClip.SetLevel(progress);
                mSoundwaveBackgroundClip.SetLevel(progress);
                mPosition.Text = TimeHelper.SecondsToMMSS(positionInSeconds);
            }
        }

        public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser)
        {
            // Update width before knowing
            if(fromUser)
            {
                // Uses double division so short files don't truncate to zero. A 200-second file at
                // progress 250 gives 200 / 1000 * 250 = 50 seconds.
                int secondsIn = (int)Java.Lang.Math.Round(mDurationInSeconds / 1000.0 * progress );
                // force is true because OnStartTrackingTouch has already set mSeekBarInteracting,
                // which would otherwise block the update.
                UpdateSeekBar(progress, secondsIn, true);
            }    
        }

        public void OnStartTrackingTouch(SeekBar seekBar)
        {
            // Blocks service broadcasts from moving the waveform until the touch is released.
            mSeekBarInteracting = true;
        }

        public void OnStopTrackingTouch(SeekBar seekBar)
        {
            // Indicate that a seek has occurred in Audio Player
            Intent audioIntent = new Intent(AudioPlayerService.ActionSeek);
            // The seek is sent only on release and as a permille, not seconds.
            audioIntent.PutExtra("SEEK_PERMILLE", seekBar.Progress);
            audioIntent.SetPackage(Activity.PackageName);
            Activity.StartService(audioIntent);
            // Cleared after the seek is sent, so later broadcasts move the waveform again.
            mSeekBarInteracting = false;
        }
    }
}
