/*
 * Launcher screen that plays a muted intro video chosen by season, then moves on. OnCreate starts
 * a data check, picks the asset using TimeHelper.GetSeason, and plays it through a MediaPlayer.
 * The player's output is attached to the VideoView's surface when SurfaceCreated fires. VideoDone
 * runs when playback completes, when the screen is tapped, or when the video cannot be opened or
 * prepared. It routes to MainActivity or ChooseAppActivity depending on saved settings.
 */
using Android.App;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using ValtaNex.Helpers;
using System;

namespace ValtaNex.Droid
{
    [Activity(Label = "@string/app_name",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan,
        MainLauncher = true,
        Icon = "@mipmap/icon"
        )]
    public class SplashActivity : BaseActivity, MediaPlayer.IOnCompletionListener, ISurfaceHolderCallback
    {
        MediaPlayer mPlayer;
        VideoView mVideoView;
        FrameLayout mSplashLayout;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.splash_screen);
            mVideoView = FindViewById<VideoView>(Resource.Id.VideoView);
            mSplashLayout = FindViewById<FrameLayout>(Resource.Id.splashlayout);

            // Triggered at startup, before the video is set up. This screen does not read its
            // outcome.
            Database.Instance.DatabaseHelper.CheckForNewData();

            // add callback to catch events in the video surface
            mVideoView.Holder.AddCallback(this);

            // create the MediaPlayer
            mPlayer = new Android.Media.MediaPlayer();

            string filename = null;

            // The season selects one of four asset files under Videos/. For example, SPRING plays
            // Videos/spring.mp4.
            switch (TimeHelper.GetSeason())
            {
                case TimeHelper.Seasons.WINTER:
                    filename = "winter.mp4";
                    break;
                case TimeHelper.Seasons.SPRING:
                    filename = "spring.mp4";
                    break;
                case TimeHelper.Seasons.SUMMER:
                    filename = "summer.mp4";
                    break;
                case TimeHelper.Seasons.AUTUMN:
                    filename = "autumn.mp4";
                    break;
            }

            try
            {
                var video = this.Assets.OpenFd("Videos/" + filename);
                if (video != null)
                {
                    try
                    {
                        // OpenFd returns a descriptor into the packaged asset, so SetDataSource
                        // needs StartOffset and Length to read only this file's bytes.
                        mPlayer.SetDataSource(video.FileDescriptor, video.StartOffset, video.Length);
                    }
                    finally
                    {
                        // The player holds its own copy of the descriptor.
                        video.Close();
                    }
                    mPlayer.SetVolume(0, 0);
                    mPlayer.SetOnCompletionListener(this);

                    // Prepare is synchronous and blocks OnCreate until the player is ready.
                    // Playback can begin before the surface exists, in which case SurfaceCreated
                    // attaches the display later.
                    mPlayer.Prepare();
                    mPlayer.Start();
                }

            }
            catch (Exception e)
            {
                // Any failure opening, preparing or starting the video skips straight to the next
                // screen.
                VideoDone();

            }

            // Tapping the splash stops playback and leaves immediately.
            mSplashLayout.Click += (a, b) =>
            {
                mPlayer.Stop();
                VideoDone();
            };
        } 

        private void VideoDone()
        {
            Intent intent;
            // Users who have logged in or accepted the disclaimer go to MainActivity. Everyone
            // else goes to ChooseAppActivity.
            if (Settings.DidLogIn || Settings.TermsAgreed)
            {
                intent = new Intent(this, typeof(MainActivity));
            }
            else
            {
                intent = new Intent(this, typeof(ChooseAppActivity));
            }
            // Clearing the task removes the splash from the back stack, and the fade replaces the
            // default transition.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(intent);
            OverridePendingTransition(Android.Resource.Animation.FadeIn, Android.Resource.Animation.FadeOut);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Releases the player's native resources. The player is created on every OnCreate, so
            // it exists here.
            mPlayer.Release();
        }

        public void OnCompletion(MediaPlayer mp)
        {
            VideoDone();
        }

        public void SurfaceCreated(ISurfaceHolder holder)
        {
            // Sends video output to the VideoView's surface once that surface exists.
            mPlayer.SetDisplay(holder);

        }

        public void SurfaceChanged(ISurfaceHolder holder, Android.Graphics.Format format, int width, int height)
        {
        }

        public void SurfaceDestroyed(ISurfaceHolder holder)
        {
        }
    }
}
