// Stand-in of Android.Media (media player, EXIF reader) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Media
{
    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
    }

    public enum Orientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8,
    }

    // Plays nothing: it keeps the state a real player would have and logs what was asked.
    [Register("android/media/MediaPlayer", DoNotGenerateAcw = true)]
    public class MediaPlayer : Java.Lang.Object
    {
        string source;
        bool prepared;
        int position;
        long since;
        int scheduleGeneration;
        IOnCompletionListener completionListener;

        public bool IsPlaying { get; private set; }

        public int Duration => prepared ? (int)(AudioProbe.Read(source)?.Item2 ?? -1) : 0;

        // While playing, the position runs on with the clock from where playback last started.
        public int CurrentPosition => IsPlaying ? (int)Math.Min(position + System.Environment.TickCount64 - since, Duration > 0 ? Duration : int.MaxValue) : position;

        public event EventHandler Prepared;

        public event EventHandler Completion;

        // The stand-in player never raises Error.
        public event EventHandler<ErrorEventArgs> Error
        {
            add
            {
            }
            remove
            {
            }
        }

        public void SetAudioStreamType(Stream streamtype)
        {
        }

        public void SetWakeMode(Context context, WakeLockFlags mode)
        {
        }

        public void SetVolume(float leftVolume, float rightVolume)
        {
        }

        public void SetDisplay(ISurfaceHolder sh)
        {
        }

        public void SetOnCompletionListener(IOnCompletionListener listener)
        {
            completionListener = listener;
        }

        public void SetDataSource(Context context, Android.Net.Uri uri)
        {
            source = Device.PathOf(uri);
        }

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            // Offset and length are ignored and the whole file becomes the source, whereas Android
            // plays only that range of the descriptor.
            source = fd.Path;
        }

        public void Prepare()
        {
            if (source == null || !File.Exists(source))
            {
                throw new Java.IO.IOException("Prepare failed.: status=0x1");
            }
            prepared = true;
            Device.Log("MediaPlayer", "prepared " + source);
            // Android delivers onPrepared through the looper of the player's thread, after prepare() has returned.
            Device.Post(() => Prepared?.Invoke(this, EventArgs.Empty));
        }

        public void Start()
        {
            if (!prepared)
            {
                throw new Java.Lang.IllegalStateException();
            }
            if (IsPlaying)
            {
                return;
            }
            IsPlaying = true;
            Device.Log("MediaPlayer", "playing " + source);
            Schedule();
        }

        void Schedule()
        {
            since = System.Environment.TickCount64;
            // The media ends after its length (a second when that is unknown, as for the placeholder videos).
            int generation = ++scheduleGeneration;
            var left = Duration > 0 ? Duration - position : 1000;
            Device.PostDelayed(() =>
            {
                if (IsPlaying && generation == scheduleGeneration)
                {
                    position = Math.Max(position, Duration);
                    Complete();
                }
            }, left);
        }

        public void Pause()
        {
            position = CurrentPosition;
            IsPlaying = false;
        }

        public void Stop()
        {
            position = CurrentPosition;
            IsPlaying = false;
            prepared = false;
        }

        public void SeekTo(int msec)
        {
            position = msec;
            if (IsPlaying)
            {
                Schedule();
            }
        }

        public void Release()
        {
            // After Release this player can take a new source and be prepared again, just as after
            // Reset, unlike Android, where a released player can no longer be used.
            Reset();
        }

        public void Reset()
        {
            IsPlaying = false;
            prepared = false;
            source = null;
            position = 0;
        }

        // The end of the media, when the timer that Schedule set runs out.
        internal void Complete()
        {
            IsPlaying = false;
            completionListener?.OnCompletion(this);
            Completion?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnCompletionListener : IJavaObject
        {
            void OnCompletion(MediaPlayer mp);
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(bool handled, MediaPlayer mp, MediaError what, int extra)
            {
                Handled = handled;
                Mp = mp;
                What = what;
                Extra = extra;
            }

            public bool Handled { get; set; }

            public MediaPlayer Mp { get; }

            public MediaError What { get; }

            public int Extra { get; }
        }
    }

    public enum MetadataKey
    {
        Duration = 9,
        HasAudio = 16,
    }

    // Reads what the file's headers say (MP3 frames); null for what it cannot tell, as on Android.
    [Register("android/media/MediaMetadataRetriever", DoNotGenerateAcw = true)]
    public class MediaMetadataRetriever : Java.Lang.Object
    {
        long? durationMillis;
        string mimeType;

        public void SetDataSource(Context context, Android.Net.Uri uri)
        {
            SetDataSource(Device.PathOf(uri));
        }

        public void SetDataSource(string path)
        {
            if (path == null || !File.Exists(path))
            {
                throw new Java.Lang.IllegalArgumentException("setDataSource failed: " + path);
            }
            var probe = AudioProbe.Read(path);
            mimeType = probe?.Item1;
            durationMillis = probe?.Item2;
            // Only MPEG-2 Layer III frames are recognised, so an MPEG-1 MP3 or any other audio
            // format throws here, where Android would read it.
            if (mimeType == null)
            {
                throw new Java.Lang.RuntimeException("setDataSource failed: status = 0x80000000");
            }
        }

        public string ExtractMetadata(MetadataKey keyCode)
        {
            switch (keyCode)
            {
                case MetadataKey.HasAudio: return mimeType != null ? "yes" : null;
                case MetadataKey.Duration: return durationMillis?.ToString(System.Globalization.CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        public void Release()
        {
        }
    }

    static class AudioProbe
    {
        static readonly int[] Mpeg2Layer3Bitrates = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

        // (mime type, duration in ms) or null when the file is not MPEG-2 Layer III.
        public static Tuple<string, long> Read(string path)
        {
            var d = File.ReadAllBytes(path);
            for (int p = 0; p + 4 <= d.Length; p++)
            {
                if (d[p] != 0xFF || (d[p + 1] & 0xE0) != 0xE0)
                {
                    continue;
                }
                int version = (d[p + 1] >> 3) & 3;
                int layer = (d[p + 1] >> 1) & 3;
                int bitrateIndex = d[p + 2] >> 4;
                int rateIndex = (d[p + 2] >> 2) & 3;
                if (layer != 1 || version != 2 || bitrateIndex == 0 || bitrateIndex == 15 || rateIndex == 3)
                {
                    continue;
                }
                int bitrate = Mpeg2Layer3Bitrates[bitrateIndex] * 1000;
                return Tuple.Create("audio/mpeg", (d.Length - p) * 8000L / bitrate);
            }
            return null;
        }
    }

    public enum MediaError
    {
        Unknown = 1,
        ServerDied = 100,
    }

    [Register("android/media/ExifInterface", DoNotGenerateAcw = true)]
    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        readonly int? orientation;

        public ExifInterface(string filename)
        {
            if (!File.Exists(filename))
            {
                throw new Java.IO.FileNotFoundException(filename);
            }
            orientation = ReadOrientation(filename);
        }

        // The tag's text, or null when the file does not carry it (as on Android).
        public string GetAttribute(string tag)
        {
            if (tag == TagOrientation && orientation.HasValue)
            {
                return orientation.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            // Any tag other than Orientation gives null here, unlike Android, which returns the
            // file's value for every tag it supports.
            return null;
        }

        public int GetAttributeInt(string tag, int defaultValue) => int.TryParse(GetAttribute(tag), out var v) ? v : defaultValue;

        // Reads tag 0x0112 from the JPEG's APP1 Exif block.
        static int? ReadOrientation(string filename)
        {
            var data = File.ReadAllBytes(filename);
            // Only JPEG is read, whereas Android's ExifInterface also reads raw formats such as
            // DNG, whose orientation comes out null here.
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return null;
            }
            int p = 2;
            while (p + 4 <= data.Length && data[p] == 0xFF)
            {
                int marker = data[p + 1];
                int length = data[p + 2] << 8 | data[p + 3];
                if (marker == 0xDA || marker == 0xD9)
                {
                    break;
                }
                if (marker == 0xE1 && p + 10 <= data.Length && data[p + 4] == 'E' && data[p + 5] == 'x' && data[p + 6] == 'i' && data[p + 7] == 'f')
                {
                    return ReadTiffOrientation(data, p + 10, Math.Min(data.Length, p + 2 + length));
                }
                p += 2 + length;
            }
            return null;
        }

        static int? ReadTiffOrientation(byte[] d, int tiff, int end)
        {
            if (tiff + 8 > end)
            {
                return null;
            }
            bool little = d[tiff] == 'I';
            int U16(int at) => little ? d[at] | d[at + 1] << 8 : d[at] << 8 | d[at + 1];
            int U32(int at) => little ? d[at] | d[at + 1] << 8 | d[at + 2] << 16 | d[at + 3] << 24 : d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
            int ifd = tiff + U32(tiff + 4);
            if (ifd + 2 > end)
            {
                return null;
            }
            int count = U16(ifd);
            for (int i = 0; i < count; i++)
            {
                int entry = ifd + 2 + i * 12;
                if (entry + 12 > end)
                {
                    break;
                }
                if (U16(entry) == 0x0112)
                {
                    return U16(entry + 8);
                }
            }
            return null;
        }
    }
}
