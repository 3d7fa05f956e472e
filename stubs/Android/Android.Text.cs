// Stand-in of Android.Text.Util and Android.Views.InputMethods for the ValtaNex app on the plain device (not the real SDK).
using System;
using Android.Widget;

namespace Android.Text.Util
{
    [Flags]
    public enum MatchOptions
    {
        WebUrls = 1,
        EmailAddresses = 2,
        PhoneNumbers = 4,
        MapAddresses = 8,
        All = 15,
    }

    public static class Linkify
    {
        // Marks the view as holding links of these kinds; true when its text has one.
        public static bool AddLinks(TextView text, MatchOptions mask)
        {
            text.AutoLinkMask = mask;
            var t = text.Text ?? "";
            bool found = false;
            if ((mask & MatchOptions.PhoneNumbers) != 0)
            {
                found |= System.Text.RegularExpressions.Regex.IsMatch(t, @"\+?\d[\d \-]{5,}\d");
            }
            if ((mask & MatchOptions.WebUrls) != 0)
            {
                found |= System.Text.RegularExpressions.Regex.IsMatch(t, @"https?://|www\.");
            }
            if ((mask & MatchOptions.EmailAddresses) != 0)
            {
                found |= System.Text.RegularExpressions.Regex.IsMatch(t, @"\S+@\S+\.\S+");
            }
            return found;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        ImeNull = 0,
        Unspecified = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6,
        Previous = 7,
    }
}
