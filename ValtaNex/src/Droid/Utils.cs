/*
 * Collects Android helpers shared across screens as static and extension methods. They cover
 * camera checks with an explanatory dialog, error dialogs for data-layer exceptions, and remote
 * image loading through a download step and Glide. They also cover bitmap resizing, EXIF rotation
 * and JPEG/base64 packing for upload, bookmark and sank button icons, and dialogs that require a
 * login. Image loading records, per view, the last URL requested, so an earlier download that
 * finishes late cannot overwrite a newer image. The upload path chains GetOrientation,
 * ResizeBitmap and RotateBitmap before compressing.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using ValtaNex.Models;
using ValtaNex.Droid;
using static ValtaNex.Datalayer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Plugin.Settings;
using Android.Util;
using Android.Runtime;
using ValtaNex.Helpers;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using MediaStore = Android.Provider.MediaStore;
using Orientation = Android.Media.Orientation;

namespace ValtaNex.Droid
{
    public static class Utils
    {
        public static bool DisableFragmentAnimations = false;

        /// <summary>
        /// Starts as an empty location object, so readers get an instance rather than null unless
        /// something assigns null.
        /// </summary>
        public static UserInfo.UserInfoData.SankedItem.SankedItemLocation CurrentLocation = new UserInfo.UserInfoData.SankedItem.SankedItemLocation();

        /// <summary>
        /// Returns true only when the device has a camera and some app handles the image-capture
        /// intent. Otherwise it shows a centered dialog naming the missing piece and returns false.
        /// The hardware check runs first, so a device without a camera never gets the no-app
        /// message.
        /// </summary>
        public static bool TryToTakePicture(this Context context)
        {
            if (!context.PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
            {
                new CustomAlertDialog(
                    context,
                    context.Resources.GetString(Resource.String.no_camera),
                    context.Resources.GetString(Resource.String.no_camera_text),
                    context.Resources.GetString(Resource.String.ok),
                    CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
                return false;
            }

            if (!context.IsThereAnAppToTakePictures())
            {
                new CustomAlertDialog(
                    context,
                    context.Resources.GetString(Resource.String.no_camera_app),
                    context.Resources.GetString(Resource.String.no_camera_app_text),
                    context.Resources.GetString(Resource.String.ok),
                    CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
                return false;
            }

            return true;            
        }

        public static bool IsThereAnAppToTakePictures(this Context context)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // MatchDefaultOnly counts only activities in the DEFAULT category, which is the set an
            // implicit start of this intent can reach.
            IList<ResolveInfo> availableActivities = context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null && availableActivities.Count > 0;
        }

        /// <summary>
        /// Shows one error dialog chosen by the exception's runtime type. ErrorMessageException
        /// shows its own message; timeout, offline and unauthorized each show a fixed string. Any
        /// other DatalayerException subtype shows nothing, and a null context makes the call a
        /// no-op. The checks run in order, so a type matching several branches gets only the first.
        /// </summary>
        public static void handleInUi(this DatalayerException ex, Context context)
        {
            if (context == null)
                return;

            if (ex is ErrorMessageException)
            {
                ErrorMessageException e = (ErrorMessageException)ex;
                new CustomAlertDialog(
                    context,
                    context.Resources.GetString(Resource.String.error),
                    e.ErrorMessage,
                    context.Resources.GetString(Resource.String.ok),
                    CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
            }
            else if (ex is Datalayer.TimeoutException)
            {
                new CustomAlertDialog(
                    context,
                    context.Resources.GetString(Resource.String.error),
                    context.Resources.GetString(Resource.String.timeout_error),
                    context.Resources.GetString(Resource.String.ok),
                    CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
            }
            else if (ex is OfflineException)
            {
                new CustomAlertDialog(
                    context,
                    context.Resources.GetString(Resource.String.error),
                    context.Resources.GetString(Resource.String.offline_error),
                    context.Resources.GetString(Resource.String.ok),
                    CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
            }
            else if (ex is UnauthorizedException)
            {
                new CustomAlertDialog(
                    context,
                    context.Resources.GetString(Resource.String.error),
                    context.Resources.GetString(Resource.String.unauthorized_error),
                    context.Resources.GetString(Resource.String.ok),
                    CustomAlertDialog.CustomAlertDialogTextAlign.Centered).Show();
            }
        }

        public static void DismissDialogs(this Context context)
        {
            // Closes the shared progress overlay associated with this context.
            AndroidHUD.AndHUD.Shared.Dismiss(context);
        }

        /// <summary>
        /// Returns null when the id is absent, as FindViewById does.
        /// </summary>
        public static T FindViewByIdOrNull<T>(this Dialog dialog, int resourceId) where T : View
        {
            return dialog.FindViewById<T>(resourceId);
        }

        /// <summary>
        /// Same as the Dialog overload, but searches a view's subtree.
        /// </summary>
        public static T FindViewByIdOrNull<T>(this View view, int resourceId) where T : View
        {
            return view.FindViewById<T>(resourceId);
        }

        /// <summary>
        /// The URL each image view was asked for last. Glide keeps its request in the view's tag,
        /// so this is held apart, and weakly, so it keeps no view alive.
        /// </summary>
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<ImageView, string> RequestedUrls = new System.Runtime.CompilerServices.ConditionalWeakTable<ImageView, string>();

        /// <summary>
        /// The downloaded file, or null when the download fails or the view was asked for another
        /// URL meanwhile.
        /// </summary>
        static async Task<Java.IO.File> GetFileStillRequested(ImageView imageView, string url)
        {
            // The URL is recorded before awaiting, so a later call for the same view overwrites
            // it; that later value is what the check after the download compares against.
            RequestedUrls.AddOrUpdate(imageView, url);
            Java.IO.File f = await RemoteContentHelper.GetFileFromUrl(url);
            // Example: a view asks for A and then for B. When A's download finishes, the table
            // holds B, so A's file is dropped and only B's file is loaded.
            return f != null && RequestedUrls.TryGetValue(imageView, out var requested) && requested == url ? f : null;
        }

        /// <summary>
        /// Downloads first and loads the local file through Glide; when the download fails, or the
        /// view was asked for another URL meanwhile, the view is left unchanged.
        /// </summary>
        public static async Task LoadRemoteImageUrl(this ImageView imageView, Context context, string url)
        {
            // Glide gets the local file rather than the URL, so the download step decides what is
            // fetched and Glide only decodes and caches the file.
            Java.IO.File f = await GetFileStillRequested(imageView, url);

            if (f != null)
            {
                // DontAnimate turns off Glide's built-in transition; the listener receives the
                // fade_in animation resource instead. The file-based signature makes Glide's cache
                // treat a rewritten file at the same path as a new image.
                Glide.With(context)
                    .Load(f)
                    .Listener(new GlideReadyAnimationListener(context, imageView, Resource.Animation.fade_in))
                    .DontAnimate()
                    .Signature(GlideStringSignature(f))
                    .Into(imageView);
            }
        }

        /// <summary>
        /// Same as the overload above, plus a placeholder while Glide loads. If the download fails
        /// or is superseded, Glide is never called, so the placeholder is not shown either.
        /// </summary>
        public static async Task LoadRemoteImageUrl(this ImageView imageView, Context context, string url, Drawable placeholder)
        {
            Java.IO.File f = await GetFileStillRequested(imageView, url);

            if (f != null)
            {
                Glide.With(context)
                    .Load(f)
                    .Listener(new GlideReadyAnimationListener(context, imageView, Resource.Animation.fade_in))
                    .DontAnimate()
                    .Placeholder(placeholder)
                    .Signature(GlideStringSignature(f))
                    .Into(imageView);
            }
        }

        public static Com.Bumptech.Glide.Signature.StringSignature GlideStringSignature(Java.IO.File f)
        {
            if (f != null)
            {
                // The key joins file length and modification time. Example: a 2048-byte file gives
                // a key that starts with "2048@" and ends with its modification time in
                // milliseconds.
                return new Com.Bumptech.Glide.Signature.StringSignature(f.Length() + "@" + f.LastModified());
            }

            // Null only for a null file; both image loaders pass a non-null file here.
            return null;
        }

        /// <summary>
        /// Scales the image to fit inside maxWidth by maxHeight while keeping its aspect ratio, so
        /// one side always equals its bound. Smaller images are scaled up as well. The result is
        /// then rotated by orientation. A bound of zero or below returns the input as is and also
        /// skips rotation.
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap image, int maxWidth, int maxHeight, Orientation orientation)
        {
            if (maxHeight > 0 && maxWidth > 0)
            {
                int width = image.Width;
                int height = image.Height;
                float ratioBitmap = (float)width / height;
                float ratioMax = (float)maxWidth / maxHeight;

                int finalWidth = maxWidth;
                int finalHeight = maxHeight;
                // Example: a 4000x3000 image in 1080x1080 has ratio 1.33, above the bounds' 1.0,
                // so the height becomes 1080 / 1.33 = 810.
                if (ratioMax > ratioBitmap)
                {
                    finalWidth = (int)(maxHeight * ratioBitmap);
                }
                else
                {
                    finalHeight = (int)(maxWidth / ratioBitmap);
                }

                // The size is fitted before rotation, so for a 90 or 270 degree turn the bounds
                // apply to the unrotated sides. In a square box, such as the upload's, this makes
                // no difference.
                image = Bitmap.CreateScaledBitmap(image, finalWidth, finalHeight, true);
                return RotateBitmap(image, orientation);
            }
            else
            {
                return image;
            }
        }

        /// <summary>
        /// Reads the file path column of the first row and closes the cursor; an empty result
        /// throws.
        /// </summary>
        public static string GetRealPathFromURI(Context context,Android.Net.Uri contentUri)
        {
            string[] proj = { MediaStore.Images.Media.InterfaceConsts.Data };
            var cursor = context.ContentResolver.Query(contentUri, proj, null, null, null);
            // GetColumnIndexOrThrow throws when the provider does not expose the data column.
            var column_index = cursor.GetColumnIndexOrThrow(MediaStore.Images.Media.InterfaceConsts.Data);
            cursor.MoveToFirst();
            var res = cursor.GetString(column_index);
            cursor.Close();
            return res;
        }

        // get the picture rotation from it's metadata
        public static Orientation GetOrientation(Java.IO.File file)
        {
            // EXIF tags are read through the file's path, so the file must be a local image
            // readable by that path.
            ExifInterface exif = new ExifInterface(file.Path);
            // A picture without the tag is upright.
            Orientation ret = (Orientation) exif.GetAttributeInt(ExifInterface.TagOrientation, (int) Orientation.Normal);
            
            // A value not defined in Orientation throws, unless its ToString contains a comma, as
            // a combination of flag names would.
            if (!Enum.IsDefined(typeof(Orientation), ret) && !ret.ToString().Contains(","))
            {
                throw new InvalidOperationException(String.Format("{0} is not an underlying value of the YourEnum enumeration.", ExifInterface.TagOrientation));
            }
                   
            return ret;
        }

        /// <summary>
        /// Only the 90, 180 and 270 degree EXIF orientations rotate. Normal, undefined and mirrored
        /// values return the same bitmap object.
        /// </summary>
        public static Bitmap RotateBitmap(Bitmap bitmap, Orientation orientation)
        {
            Matrix matrix = new Matrix();
            switch (orientation)
            {
                case Orientation.Rotate90:
                    matrix.PreRotate(90);
                    break;
                case Orientation.Rotate270:
                    matrix.PreRotate(270);
                    break;
                case Orientation.Rotate180:
                    matrix.PreRotate(180);
                    break;
                default:
                    // if no rotation is needed, just return the base picture
                    return bitmap;
            }
            // A 90 or 270 degree matrix produces a new bitmap with width and height swapped.
            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
            matrix.Dispose();
            matrix = null;

            return bitmap;
        }

        /// <summary>
        /// Asks Datalayer whether the item is bookmarked and sets save_h when it is, save
        /// otherwise, as the left drawable. Passing 0 for the other three sides clears them.
        /// </summary>
        public static async Task UpdateBookmarkButtonView(this Button buttonView, IBookmarkable bookmarkable)
        {
            bool isBookmarked = await Datalayer.Instance.IsBookmarked(bookmarkable);

            if(isBookmarked)
            {
                buttonView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.save_h, 0, 0, 0);
            }
            else
            {
                buttonView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.save, 0, 0, 0);
            }
        }

        /// <summary>
        /// Same pattern as the bookmark icon, but the state comes from Database rather than
        /// Datalayer and the drawables are single_h and single.
        /// </summary>
        public static async Task UpdateSankButtonView(this Button buttonView, Ingredient ingredient)
        {
            bool isSanked = await Database.Instance.IsSanked(ingredient);

            if (isSanked)
            {
                buttonView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.single_h, 0, 0, 0);
            }
            else
            {
                buttonView.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.single, 0, 0, 0);
            }
        }

        /// <summary>
        /// Decodes the whole file, fits it into 1080x1080, rotates it by its EXIF orientation and
        /// returns it as a base64 JPEG at quality 94. Example: a 4000x3000 photo tagged Rotate90
        /// becomes 1080x810, then 810x1080 after rotation.
        /// </summary>
        public static string PrepareFileForUpload(Java.IO.File file)
        {
            Bitmap bm = BitmapFactory.DecodeFile(file.Path);
            MemoryStream stream = new MemoryStream();
            ResizeBitmap(bm, 1080, 1080, GetOrientation(file))
                .Compress(Bitmap.CompressFormat.Jpeg, 94, stream);

            return Convert.ToBase64String(stream.ToArray());
        }

        public static int DpToPixel(Context context, int dp)
        {
            // Example: 16 dp on a screen with density 2.0 gives 32 px. The float result is
            // truncated by the cast, not rounded.
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Requires a login. Without one, the user dialog is shown instead and finishAction is not
        /// passed anywhere, so the caller's refresh code does not run.
        /// </summary>
        public static void OpenSankDialog(FragmentManager fm, Ingredient ingredient, Action finishAction)
        {
            if (Settings.DidLogIn)
            {
                SankDialog.NewInstance(ingredient, finishAction).Show(fm, "sank_dialog");
            }
            else
            {
                new UserDialog().Show(fm, "user_dialog");
            }
        }

        /// <summary>
        /// Same login gate as OpenSankDialog, applied to bookmarks.
        /// </summary>
        public static void OpenBookmarkDialog(FragmentManager fm, IBookmarkable bookmarkable, Action finishAction)
        {
            if (Settings.DidLogIn)
            {
                BookmarkDialog.NewInstance(bookmarkable, finishAction).Show(fm, "bookmark_dialog");
            }
            else
            {
                new UserDialog().Show(fm, "user_dialog");
            }
        }

        /// <summary>
        /// Returns the host part of the URL. Any string java.net.URL rejects, such as one without a
        /// scheme, gives an empty string instead of an exception.
        /// </summary>
        public static string ExtractHostName(string url)
        {
            try
            {
                Java.Net.URL uri = new Java.Net.URL(url);
                return uri.Host;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        public static bool HasProfileImage(this UserInfo userInfo)
        {
            // True only when userInfo is non-null and the avatar string is non-null, non-empty and
            // not the literal "false".
            if (userInfo != null && userInfo.Data.Avatar != null && userInfo.Data.Avatar != "" && userInfo.Data.Avatar != "false")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
