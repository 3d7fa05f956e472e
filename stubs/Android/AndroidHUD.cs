// Stand-in of the AndHUD progress overlay (AndroidHUD) for the ValtaNex app on the plain device (not the real SDK).
using System;
using Android.Content;

namespace AndroidHUD
{
    public enum MaskType
    {
        None = 1,
        Clear = 2,
        Black = 3,
    }

    public class AndHUD
    {
        static AndHUD shared;

        int generation;

        AndHUD()
        {
        }

        public static AndHUD Shared => shared ?? (shared = new AndHUD());

        // What the overlay shows now (null when hidden), for the screen printer.
        internal string Status { get; private set; }

        internal bool IsShowing { get; private set; }

        internal bool IsSuccess { get; private set; }

        public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
        {
            Display(status, false, timeout);
        }

        public void ShowSuccess(Context context, string status = null, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, Action cancelCallback = null)
        {
            Display(status, true, timeout);
        }

        public void Dismiss(Context context = null)
        {
            generation++;
            IsShowing = false;
            Status = null;
            IsSuccess = false;
        }

        void Display(string status, bool success, TimeSpan? timeout)
        {
            int id = ++generation;
            IsShowing = true;
            Status = status;
            IsSuccess = success;
            if (timeout.HasValue && timeout.Value > TimeSpan.Zero)
            {
                Android.App.Device.PostDelayed(() =>
                {
                    if (generation == id)
                    {
                        // A message that came and went between two screens still shows in the printout.
                        Android.App.Device.Note("~ HUD \"" + status + "\"" + (success ? " ✓" : ""));
                        Dismiss();
                    }
                }, (long)timeout.Value.TotalMilliseconds);
            }
        }
    }
}
