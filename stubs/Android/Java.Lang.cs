// Stand-in of the java.lang package (Java.Lang) for the ValtaNex app on the plain device (not the real SDK).
using System;
using Android.Runtime;

namespace Java.Lang
{
    [Register("java/lang/Object")]
    public partial class Object : IJavaObject, IDisposable
    {
        static long nextHandle;

        IntPtr handle;

        public Object()
        {
            // The handle is only a number from a process-wide counter starting at 1; no Java peer
            // or JNI reference is created.
            handle = new IntPtr(System.Threading.Interlocked.Increment(ref nextHandle));
        }

        /// <summary>
        /// The transfer argument is ignored: the handle is stored as given and no JNI ownership is
        /// taken.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            this.handle = handle;
        }

        public IntPtr Handle => handle;

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(int value) => new Integer(value);

        public static explicit operator int(Object value) => ((Integer)value).IntValue();
    }

    public interface ICharSequence : IJavaObject, System.Collections.Generic.IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        string ToString();
    }

    [Register("java/lang/String")]
    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value ?? "";
        }

        public char CharAt(int index) => value[index];

        public int Length() => value.Length;

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String s && s.value == value;

        public override int GetHashCode() => value.GetHashCode();

        public System.Collections.Generic.IEnumerator<char> GetEnumerator() => value.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    [Register("java/lang/Integer")]
    public sealed class Integer : Object
    {
        readonly int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public int IntValue() => value;
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Integer i && i.value == value;
        public override int GetHashCode() => value;
    }

    [Register("java/lang/Throwable")]
    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(string message, System.Exception cause) : base(message, cause)
        {
        }

        /// <summary>
        /// Always zero, since no Java peer exists; Dispose below also does nothing.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
        }
    }

    [Register("java/lang/Exception")]
    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(string message, System.Exception cause) : base(message, cause)
        {
        }
    }

    [Register("java/lang/RuntimeException")]
    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }
    }

    public static class Math
    {
        public static long Round(double value) => (long)System.Math.Floor(value + 0.5);
    }
}

namespace Java.Lang
{
    [Register("java/lang/IllegalStateException")]
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException()
        {
        }

        public IllegalStateException(string message) : base(message)
        {
        }
    }

    [Register("java/lang/IllegalArgumentException")]
    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    [Register("java/lang/NullPointerException")]
    public class NullPointerException : RuntimeException
    {
        public NullPointerException()
        {
        }

        public NullPointerException(string message) : base(message)
        {
        }
    }
}
