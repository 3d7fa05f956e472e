using System;
using System.IO;

namespace ValtaNex
{
    public static class FileHelper
    {
        /// <summary>
        /// An absolute path in the app's private files folder.
        /// </summary>
        public static string GetLocalFilePath(string filename)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            return Path.Combine(path, filename);
        }
    }
}
