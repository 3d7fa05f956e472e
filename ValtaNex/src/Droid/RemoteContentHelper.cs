using ValtaNex.Helpers;
using ValtaNex.Models;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ValtaNex.Droid
{
    /// <summary>
    /// Returns a local copy of remote content, or null when preloading fails or a Java exception is
    /// thrown.
    /// </summary>
    public class RemoteContentHelper : RemoteContentDownloadHelper
    {
        public static async Task<Java.IO.File> GetFileFromUrl(string url)
        {
            RemoteContentDownloadHelper rc = new RemoteContentDownloadHelper();
            try
            {
                bool succeeded = await rc.Preload(url);

                if (succeeded)
                {
                    string path = await rc.GetFilePathIfExists(url);

                    // Assumes the path exists once preload succeeded; a null path throws a
                    // NullPointerException, which the Java catch turns into null.
                    return new Java.IO.File(path);
                }
                else
                {
                    return null;
                }
            }
            catch (Java.Lang.Exception e)
            {
                return null;
            }
        }
    }
}
