// Stand-in of Android.Widget (the framework widgets) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    [Register("android/widget/TextView", DoNotGenerateAcw = true)]
    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Text
        {
            get => text;
            set => text = value ?? "";
        }

        public string Hint { get; set; }

        public GravityFlags Gravity { get; set; }

        public Typeface Typeface { get; private set; }

        public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }

        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public event EventHandler<EditorActionEventArgs> EditorAction;

        /// <summary>
        /// The style argument is dropped here, while Android's TextView applies it and fakes bold
        /// or italic when the typeface lacks them.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            Typeface = tf;
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            CompoundDrawables = new[] { Load(left), Load(top), Load(right), Load(bottom) };
        }

        Drawable Load(int id) => id == 0 ? null : Context.Resources.GetDrawable(id);

        internal bool OnEditorAction(ImeAction action)
        {
            if (EditorAction == null)
            {
                return false;
            }
            var e = new EditorActionEventArgs(true, action, null);
            EditorAction(this, e);
            return e.Handled;
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, [GeneratedEnum] ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }

    [Register("android/widget/EditText", DoNotGenerateAcw = true)]
    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

    }

    [Register("android/widget/Button", DoNotGenerateAcw = true)]
    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/CompoundButton", DoNotGenerateAcw = true)]
    public abstract class CompoundButton : Button
    {
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked { get; set; }

        public void Toggle()
        {
            Checked = !Checked;
        }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }
    }

    [Register("android/widget/CheckBox", DoNotGenerateAcw = true)]
    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/ImageView", DoNotGenerateAcw = true)]
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Drawable { get; private set; }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        public virtual void SetImageResource(int resId)
        {
            SetImageDrawable(resId == 0 ? null : Context.Resources.GetDrawable(resId));
        }

        public virtual void SetImageBitmap(Bitmap bm)
        {
            SetImageDrawable(bm == null ? null : new BitmapDrawable(Context.Resources, bm));
        }

        public virtual void SetImageURI(Android.Net.Uri uri)
        {
            SetImageDrawable(uri == null ? null : Drawable.CreateFromPath(Device.PathOf(uri)));
        }
    }


    [Register("android/widget/ImageButton", DoNotGenerateAcw = true)]
    public class ImageButton : ImageView
    {
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/LinearLayout", DoNotGenerateAcw = true)]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }


    [Register("android/widget/FrameLayout", DoNotGenerateAcw = true)]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/RelativeLayout", DoNotGenerateAcw = true)]
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/HorizontalScrollView", DoNotGenerateAcw = true)]
    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    [Register("android/widget/ProgressBar", DoNotGenerateAcw = true)]
    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Lowering Max here leaves a larger Progress as it is, while Android's setMax also clamps
        /// the current progress down to the new maximum.
        /// </summary>
        public int Max { get; set; } = 100;

        public int Progress
        {
            get => progress;
            set => SetProgress(value, false);
        }

        internal virtual void SetProgress(int value, bool fromUser)
        {
            progress = Math.Max(0, Math.Min(Max, value));
        }
    }

    [Register("android/widget/AbsSeekBar", DoNotGenerateAcw = true)]
    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Thumb { get; set; } = new ColorDrawable(Color.White);
    }

    [Register("android/widget/SeekBar", DoNotGenerateAcw = true)]
    public class SeekBar : AbsSeekBar
    {
        IOnSeekBarChangeListener listener;

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l)
        {
            listener = l;
        }

        internal override void SetProgress(int value, bool fromUser)
        {
            base.SetProgress(value, fromUser);
            // The listener hears every set, even one that leaves the value unchanged, while
            // Android calls OnProgressChanged only when the clamped value actually changes.
            listener?.OnProgressChanged(this, Progress, fromUser);
        }

        // A finger that takes the thumb, drags it to the value and lets go.
        internal void Drag(int value)
        {
            listener?.OnStartTrackingTouch(this);
            SetProgress(value, true);
            listener?.OnStopTrackingTouch(this);
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
            void OnStartTrackingTouch(SeekBar seekBar);
            void OnStopTrackingTouch(SeekBar seekBar);
        }
    }

    [Register("android/widget/VideoView", DoNotGenerateAcw = true)]
    public class VideoView : SurfaceView
    {
        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
