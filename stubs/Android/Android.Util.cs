// Stand-in of Android.Util for the ValtaNex app on the plain device (not the real SDK).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        string GetAttributeValue(string namespaceURI, string name);
    }

    // The attributes of one element of a layout file, as the inflater reads them (name without its prefix).
    public sealed class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            attributes.Add(new KeyValuePair<string, string>(name, value));
        }

        public int AttributeCount => attributes.Count;

        public string GetAttributeName(int index) => attributes[index].Key;

        public string GetAttributeValue(int index) => attributes[index].Value;

        /// <summary>
        /// The namespace argument is ignored here. The first attribute with a matching name wins.
        /// </summary>
        public string GetAttributeValue(string namespaceURI, string name)
        {
            foreach (var kv in attributes)
            {
                if (kv.Key == name)
                {
                    return kv.Value;
                }
            }
            return null;
        }
    }

    [Register("android/util/DisplayMetrics", DoNotGenerateAcw = true)]
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 2 in this stub, so one dip or sp becomes two pixels. On Android both values
        /// come from the device's display.
        /// </summary>
        public float Density { get; set; } = 2f;
        public float ScaledDensity { get; set; } = 2f;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
    }

    [Register("android/util/TypedValue", DoNotGenerateAcw = true)]
    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                default: return value;
            }
        }
    }
}
