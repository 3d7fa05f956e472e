// Stand-in of java.io, java.net, java.nio, java.security and java.util (Java.IO, Java.Net, Java.Nio, Java.Security, Java.Util) for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.IO
{
    [Register("java/io/File", DoNotGenerateAcw = true)]
    public class File : Java.Lang.Object
    {
        readonly string path;

        public File(string pathname)
        {
            path = pathname ?? throw new Java.Lang.NullPointerException();
        }

        public File(string parent, string child)
        {
            path = parent == null ? child : System.IO.Path.Combine(parent, child);
        }

        public File(File parent, string child) : this(parent?.path, child)
        {
        }

        public string Path => path;

        /// <summary>
        /// Path.GetFullPath also resolves "." and ".." segments, which java.io.File.getAbsolutePath
        /// leaves in place.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(path);

        public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);

        public long LastModified() => Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0;

        public long Length() => System.IO.File.Exists(path) ? new System.IO.FileInfo(path).Length : 0;

        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(path))
            {
                return false;
            }
            // When a regular file already sits at this path, Directory.CreateDirectory throws an
            // IOException, whereas java.io.File.mkdirs returns false.
            System.IO.Directory.CreateDirectory(path);
            return true;
        }

        public override string ToString() => path;

        public override bool Equals(object obj) => obj is File f && f.path == path;

        public override int GetHashCode() => path.GetHashCode();
    }

    [Register("java/io/FileDescriptor", DoNotGenerateAcw = true)]
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }

    [Register("java/io/FileNotFoundException", DoNotGenerateAcw = true)]
    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    [Register("java/io/IOException", DoNotGenerateAcw = true)]
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}

namespace Java.Net
{
    [Register("java/net/MalformedURLException", DoNotGenerateAcw = true)]
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message)
        {
        }
    }

    [Register("java/net/URL", DoNotGenerateAcw = true)]
    public sealed class URL : Java.Lang.Object
    {
        readonly Uri uri;

        public URL(string spec)
        {
            if (spec == null || !Uri.TryCreate(spec, UriKind.Absolute, out uri) || uri.IsFile && !spec.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                throw new MalformedURLException(spec == null ? "null" : "no protocol: " + spec);
            }
        }

        public string Host => uri.Host;

        public override string ToString() => uri.OriginalString;
    }
}

namespace Java.Nio
{
    [Register("java/nio/Buffer", DoNotGenerateAcw = true)]
    public abstract class Buffer : Java.Lang.Object
    {
    }
}

namespace Java.Nio.Channels
{
    [Register("java/nio/channels/FileChannel", DoNotGenerateAcw = true)]
    public abstract class FileChannel : Java.Lang.Object
    {
    }
}

namespace Java.Security
{
    [Register("java/security/MessageDigest", DoNotGenerateAcw = true)]
    public abstract class MessageDigest : Java.Lang.Object
    {
    }
}

namespace Java.Util
{
    [Register("java/util/Locale", DoNotGenerateAcw = true)]
    public sealed class Locale : Java.Lang.Object
    {
        readonly CultureInfo culture;

        Locale(CultureInfo culture)
        {
            this.culture = culture;
        }

        // The device's language: LANG/LC_ALL through the current culture.
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public string ISO3Language => culture.Name.Length == 0 ? "" : culture.ThreeLetterISOLanguageName;

        public override string ToString() => culture.Name.Replace('-', '_');
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>
    /// Only the unit names: the conversion and sleep methods of java.util.concurrent.TimeUnit are
    /// not here.
    /// </summary>
    public enum TimeUnit
    {
        Nanoseconds,
        Microseconds,
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
        Days,
    }
}
