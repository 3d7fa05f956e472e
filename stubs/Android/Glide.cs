// Stand-in of the Glide 3 image loader binding (Com.Bumptech.Glide) for the ValtaNex app on the plain device (not the real SDK).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
using Com.Bumptech.Glide.Load.Engine.Bitmap_recycle;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;

namespace Com.Bumptech.Glide
{
    [Register("com/bumptech/glide/Glide", DoNotGenerateAcw = true)]
    public class Glide : Java.Lang.Object
    {
        Glide()
        {
        }

        public static RequestManager With(Context context) => new RequestManager(context);
    }

    [Register("com/bumptech/glide/RequestManager", DoNotGenerateAcw = true)]
    public class RequestManager : Java.Lang.Object
    {
        readonly Context context;

        internal RequestManager(Context context)
        {
            this.context = context ?? throw new Java.Lang.IllegalArgumentException("You cannot start a load on a null Context");
        }

        public DrawableTypeRequest Load(Java.Lang.Object model) => new DrawableTypeRequest(context, model);
    }

    [Register("com/bumptech/glide/DrawableRequestBuilder", DoNotGenerateAcw = true)]
    public class DrawableRequestBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly Java.Lang.Object model;
        IRequestListener listener;
        Drawable placeholder;

        internal DrawableRequestBuilder(Context context, Java.Lang.Object model)
        {
            this.context = context;
            this.model = model;
        }

        public DrawableRequestBuilder Listener(IRequestListener requestListener)
        {
            listener = requestListener;
            return this;
        }

        /// <summary>
        /// In this stub both animation settings are ignored and the builder comes back unchanged;
        /// in Glide, DontAnimate turns off the default crossfade and Animate sets the animation
        /// used when the image appears.
        /// </summary>
        public DrawableRequestBuilder DontAnimate()
        {
            return this;
        }

        public DrawableRequestBuilder Animate(int animationId)
        {
            return this;
        }

        public DrawableRequestBuilder Placeholder(Drawable drawable)
        {
            placeholder = drawable;
            return this;
        }

        /// <summary>
        /// The signature is checked for null but not kept, as this stub has no cache; in Glide it
        /// becomes part of the cache key, so a changed signature makes the image load again.
        /// </summary>
        public DrawableRequestBuilder Signature(Load.IKey signature)
        {
            _ = signature ?? throw new Java.Lang.NullPointerException("Signature must not be null");
            return this;
        }

        // As Glide does: the request is kept in the view's tag, the placeholder shows at once, and
        // the image is decoded and handed to the listener on a later turn of the UI loop; a newer
        // request on the same view replaces this one.
        public ITarget Into(ImageView view)
        {
            if (view == null)
            {
                throw new Java.Lang.IllegalArgumentException("You must pass in a non null View");
            }
            var target = new GlideDrawableImageViewTarget(view);
            view.Tag = this;
            view.SetImageDrawable(placeholder);
            Android.App.Device.Post(() =>
            {
                if (view.Tag == this)
                {
                    Deliver(target);
                }
            });
            return target;
        }

        void Deliver(GlideDrawableImageViewTarget target)
        {
            Drawable resource;
            try
            {
                resource = Decode();
            }
            catch (System.Exception e)
            {
                var error = e as Java.Lang.Exception ?? new Java.Lang.Exception(e.Message, e);
                if (listener == null || !listener.OnException(error, model, target, true))
                {
                    target.View.SetImageDrawable(null);
                }
                return;
            }
            if (listener == null || !listener.OnResourceReady(resource, model, target, false, true))
            {
                target.View.SetImageDrawable(resource);
            }
        }

        /// <summary>
        /// Only resource ids and files decode here, on the UI loop and at full size; Glide also
        /// loads strings, URIs, URLs and byte arrays, and decodes on background threads, scaled to
        /// the target.
        /// </summary>
        Drawable Decode()
        {
            Drawable drawable;
            switch (model)
            {
                case null:
                    throw new Java.Lang.Exception("Model is null");
                case Java.Lang.Integer resId:
                    drawable = context.Resources.GetDrawable(resId.IntValue());
                    break;
                case Java.IO.File file:
                    drawable = Drawable.CreateFromPath(file.Path);
                    break;
                default:
                    throw new Java.Lang.Exception("No loader for model " + model.GetType().Name);
            }
            return drawable ?? throw new Java.Lang.Exception("Failed to decode " + model);
        }
    }

    [Register("com/bumptech/glide/DrawableTypeRequest", DoNotGenerateAcw = true)]
    public class DrawableTypeRequest : DrawableRequestBuilder
    {
        internal DrawableTypeRequest(Context context, Java.Lang.Object model) : base(context, model)
        {
        }
    }
}

namespace Com.Bumptech.Glide.Load
{
    [Register("com/bumptech/glide/load/Key", DoNotGenerateAcw = true)]
    public interface IKey : IJavaObject
    {
    }
}

namespace Com.Bumptech.Glide.Signature
{
    [Register("com/bumptech/glide/signature/StringSignature", DoNotGenerateAcw = true)]
    public class StringSignature : Java.Lang.Object, Load.IKey
    {
        readonly string signature;

        public StringSignature(string signature)
        {
            this.signature = signature ?? throw new Java.Lang.NullPointerException("Signature cannot be null!");
        }

        public override bool Equals(object obj) => obj is StringSignature other && other.signature == signature;

        public override int GetHashCode() => signature.GetHashCode();

        public override string ToString() => "StringSignature{signature='" + signature + "'}";
    }
}

namespace Com.Bumptech.Glide.Request
{
    using ITarget = Com.Bumptech.Glide.Request.Target.ITarget;

    [Register("com/bumptech/glide/request/RequestListener", DoNotGenerateAcw = true)]
    public interface IRequestListener : IJavaObject
    {
        bool OnException(Java.Lang.Exception p0, Java.Lang.Object p1, ITarget p2, bool p3);

        bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, bool p3, bool p4);
    }
}

namespace Com.Bumptech.Glide.Request.Target
{
    [Register("com/bumptech/glide/request/target/Target", DoNotGenerateAcw = true)]
    public interface ITarget : IJavaObject
    {
    }

    [Register("com/bumptech/glide/request/target/GlideDrawableImageViewTarget", DoNotGenerateAcw = true)]
    sealed class GlideDrawableImageViewTarget : Java.Lang.Object, ITarget
    {
        internal GlideDrawableImageViewTarget(ImageView view)
        {
            View = view;
        }

        internal ImageView View { get; }
    }
}

namespace Com.Bumptech.Glide.Load.Engine.Bitmap_recycle
{
    [Register("com/bumptech/glide/load/engine/bitmap_recycle/BitmapPool", DoNotGenerateAcw = true)]
    public interface IBitmapPool : IJavaObject
    {
    }
}

namespace Com.Bumptech.Glide.Load.Resource.Bitmap
{
    using Bitmap = global::Android.Graphics.Bitmap;

    [Register("com/bumptech/glide/load/resource/bitmap/BitmapTransformation", DoNotGenerateAcw = true)]
    public abstract class BitmapTransformation : Java.Lang.Object
    {
        protected BitmapTransformation(Context context)
        {
        }

        public abstract string Id { get; }

        protected abstract Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight);
    }

    [Register("com/bumptech/glide/load/resource/bitmap/BitmapResource", DoNotGenerateAcw = true)]
    public class BitmapResource : Java.Lang.Object
    {
        readonly Bitmap bitmap;

        BitmapResource(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>
        /// The pool is ignored here; in Glide the resource keeps the pool and gives the bitmap back
        /// to it when the resource is recycled.
        /// </summary>
        public static BitmapResource Obtain(Bitmap bitmap, IBitmapPool bitmapPool) => bitmap == null ? null : new BitmapResource(bitmap);

        public Bitmap Get() => bitmap;
    }
}
