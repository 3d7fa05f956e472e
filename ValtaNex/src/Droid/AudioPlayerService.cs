/*
 * Plays one audio file at a time in a started Android service that is driven by intents.
 * PLAY_PAUSE with a FILEPATH extra creates or reuses a MediaPlayer and toggles playback, SEEK
 * moves to a per-mille position of the track, and DESTROY stops playback and then the service.
 * While the service lives, a single polling loop broadcasts the path, the playing state, the
 * position in seconds and the per-mille progress to AudioPlayerFragment's receiver every 200 ms.
 * The player, the file path and the pending seek are state shared by every command.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views.InputMethods;
using Java.Security;
using ValtaNex.Helpers;
using ValtaNex.Models;
using Android.Text;
using Android.Util;
using Android.Widget;
using System.Threading.Tasks;
using ValtaNex.Droid;

namespace ValtaNex.Droid
{
    [Service(Label="AudioPlayerService")]
    [IntentFilter(new[] { ActionPlayPause, ActionDestroy, ActionSeek })]
    public class AudioPlayerService : Service
    {
        public const string ActionPlayPause = "PLAY_PAUSE";
        public const string ActionSeek = "SEEK";
        public const string ActionDestroy = "DESTROY";

        string mFilePath;
        // Pending seek in per-mille of the track, stored while no player exists and applied by the
        // next Play; -1 means none is pending.
        int mSeekToPermille = -1;

        MediaPlayer player;

        // mIsBroadcastRunning limits the polling loop to one instance; mStopBroadcast, set only in
        // OnDestroy, ends it at its next turn.
        bool mIsBroadcastRunning;
        bool mStopBroadcast;
        
        // Runs until OnDestroy and returns to its caller at the first Task.Delay, so
        // OnStartCommand can call it on every command without awaiting; the guard makes each later
        // call return at once. Nothing is sent while no player exists.
        public async Task SendBroadcast()
        {
            if (mIsBroadcastRunning) return;
            mIsBroadcastRunning = true;
            while (true)
            {
                if (mStopBroadcast) return;
                // A Java exception thrown while reading the player skips only this tick, and the
                // loop goes on.
                try
                {
                    if (player != null)
                    {
                        Logger.Info("Broadcasting audio player info...");
                        var i = new Intent(this, typeof(AudioPlayerFragment.AudioBroadcastReceiver));
                        i.PutExtra("FILEPATH", mFilePath);
                        i.PutExtra("IS_PLAYING", player.IsPlaying);
                        // Position goes out in whole seconds: 83500 ms becomes 83.
                        i.PutExtra("POSITION", GetPosition() / 1000);
                        i.PutExtra("PERMILLE_PLAYED", GetPermillePlayed());
                        SendBroadcast(i);
                    }
                }
                catch (Java.Lang.Exception) { }

                await Task.Delay(200);
            }
        }
        
        public override void OnDestroy()
        {
            base.OnDestroy();
            mStopBroadcast = true;
            // The service is done with its player; releasing it frees the native player.
            player?.Release();
        }

        public override StartCommandResult
            OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Logger.Info("Receiving command...");

            var previousFilePath = mFilePath;
            // A command without FILEPATH keeps the last path, so SEEK and DESTROY intents need not
            // repeat it.
            mFilePath = intent.GetStringExtra("FILEPATH") ?? mFilePath;
            SendBroadcast();

            switch (intent.Action)
            {
                case ActionPlayPause:
                    {
                        // A new player is built only when the path changed or none exists yet;
                        // repeating PLAY_PAUSE for the same file toggles the existing player.
                        if ((mFilePath != null && !mFilePath.Equals(previousFilePath)) || player == null)
                        {
                            Stop();
                            // The old file's player is released before a new one takes its place.
                            player?.Release();
                            initPlayer();
                        }
                        PlayPause();
                        break;
                    }
                case ActionSeek:
                    {
                        // A missing SEEK_PERMILLE extra seeks to 0, the start of the track.
                        Seek(intent.GetIntExtra("SEEK_PERMILLE", 0));
                        break;
                    }
                case ActionDestroy:
                    {
                        Destroy();
                        break;
                    }
                default: break;
            }
            // NotSticky: if the system kills the process, the service is not restarted until a new
            // intent arrives.
            return StartCommandResult.NotSticky;
        }
        
        // Returning null means the service cannot be bound; clients reach it only through start
        // intents and learn its state only from the broadcasts.
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
        
        // Needs mFilePath to be set. Prepare is synchronous, so when initPlayer returns the player
        // is ready and PlayPause can start it at once.
        private void initPlayer()
        {
            player = new MediaPlayer();
            player.SetAudioStreamType(Stream.Music);

            player.Prepared += (sender, args) =>
            {
                // Prepared arrives after the synchronous Prepare has returned, when PlayPause has
                // already started playback, so this Start changes nothing.
                player.Start();
            };

            // Completion and Error both lead to Stop, which acts only while the player reports
            // that it is playing.
            player.Completion += (sender, args) =>
            {
                Stop();
            };

            player.Error += (sender, args) =>
            {
                Logger.Info("Error in playback resetting: " + args.What);
                Stop();
            };

            // A partial wake lock keeps the CPU running so playback can go on with the screen off.
            player.SetWakeMode(ApplicationContext, WakeLockFlags.Partial);

            player.Reset();

            // Set file path
            var uri = Android.Net.Uri.Parse(mFilePath);
            player.SetDataSource(ApplicationContext, uri);

            player.Prepare();
        }
        
        private void Destroy()
        {
            Stop();
            // StopSelf lets the system destroy the service, and OnDestroy then ends the broadcast
            // loop and releases the player.
            StopSelf();
        }
        
        private void PlayPause()
        {
            if (player == null) return;
            if (player.IsPlaying)
            {
                Pause();
            }
            else
            {
                Play();
            }
        }

        // Without a player the target is kept in mSeekToPermille for Play; with one it is
        // converted to milliseconds and applied at once.
        private void Seek(int permille)
        {
            if (player == null)
            {
                mSeekToPermille = permille;
            }
            else
            {
                Logger.Info("Seeking to " + ConvertPermilleToPosition(permille));
                player.SeekTo(ConvertPermilleToPosition(permille));
            }
        }

        // Duration is in milliseconds, so duration / 1000 is one per-mille step: a 180000 ms track
        // at 250 per-mille gives 180 × 250 = 45000 ms.
        private int ConvertPermilleToPosition(int permille)
        {
            if (player == null) return 0;
            return (int)Java.Lang.Math.Round(((double)GetDuration() / 1000) * permille);
        }
        
        private void Play()
        {
            if (player == null) return;
            Logger.Info("Playing");
            // A seek stored before the player existed is applied before starting, then cleared.
            if (mSeekToPermille != -1)
            {
                Logger.Info("Seek on start to " + ConvertPermilleToPosition(mSeekToPermille));
                Seek(mSeekToPermille);
            }
            player.Start();
            mSeekToPermille = -1;
        }
        
        // Only a playing player is stopped; a paused or already stopped one is left as it is.
        private void Stop()
        {
            if (player == null) return;
            if (player.IsPlaying)
            {
                Logger.Info("Stopping");
                player.Stop();
            }
        }
        
        private void Pause()
        {
            if (player == null) return;
            if (player.IsPlaying)
            {
                Logger.Info("Pausing");
                player.Pause();
            }
        }

        private int GetDuration()
        {
            if (player == null) return 0;
            return player.Duration;
        }

        // Both text helpers return null without a player and pass whole seconds to
        // TimeHelper.SecondsToMMSS.
        private string GetDurationHHMM()
        {
            if (player == null) return null;
            return TimeHelper.SecondsToMMSS(GetDuration() / 1000);
        }

        private int GetPosition()
        {
            if (player == null) return 0;
            return player.CurrentPosition;
        }

        private string GetPositionHHMM()
        {
            if (player == null) return null;
            return TimeHelper.SecondsToMMSS(GetPosition() / 1000);
        }

        // Rounds up: 45000 of 180000 ms gives 250, and 1 ms played of that track already counts as
        // 1 per-mille.
        private int GetPermillePlayed()
        {
            if (player == null) return 0;
            try { 
            return (int)Math.Ceiling((double)GetPosition() / GetDuration() * 1000);
            }
            catch (Java.Lang.Exception) { return 0; }
        }
    }
}
