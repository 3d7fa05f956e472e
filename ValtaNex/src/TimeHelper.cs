using System;
using System.Globalization;

namespace ValtaNex
{
    /// <summary>
    /// Seasons, Danish month and day names, and the date and time texts shown in the app.
    /// </summary>
    public static class TimeHelper
    {
        public enum Seasons
        {
            WINTER,
            SPRING,
            SUMMER,
            AUTUMN
        }

        static readonly string[] MonthNames = {
            "Januar", "Februar", "Marts", "April", "Maj", "Juni",
            "Juli", "August", "September", "Oktober", "November", "December"
        };

        // Indexed by DayOfWeek, which starts at Sunday.
        static readonly string[] DayNames = {
            "søndag", "mandag", "tirsdag", "onsdag", "torsdag", "fredag", "lørdag"
        };

        /// <summary>
        /// Month is 1 to 12: March to May is spring, June to August summer, September to November
        /// autumn, and December to February winter.
        /// </summary>
        public static Seasons GetSeason(int month)
        {
            if (month >= 3 && month <= 5)
            {
                return Seasons.SPRING;
            }
            else if (month >= 6 && month <= 8)
            {
                return Seasons.SUMMER;
            }
            else if (month >= 9 && month <= 11)
            {
                return Seasons.AUTUMN;
            }
            return Seasons.WINTER;
        }

        public static Seasons GetSeason()
        {
            return GetSeason(DateTime.Now.Month);
        }

        /// <summary>
        /// The Danish name of month 1 to 12, for example 5 gives "Maj".
        /// </summary>
        public static string ConvertIntToMonthName(int month)
        {
            return MonthNames[month - 1];
        }

        public static string GetCurrentMonthName()
        {
            return ConvertIntToMonthName(DateTime.Now.Month);
        }

        /// <summary>
        /// A unix time in seconds as a local date, for example "13.12.2026".
        /// </summary>
        public static string TimestampToDate(int timestamp)
        {
            return UnixTimestampToDateTime(timestamp).ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A unix time in seconds as local time.
        /// </summary>
        public static DateTime UnixTimestampToDateTime(int timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
        }

        /// <summary>
        /// Day and short month name, for example "13. dec".
        /// </summary>
        public static string DateTimeToFormattedDate(DateTime dateTime)
        {
            string month = ConvertIntToMonthName(dateTime.Month).Substring(0, 3).ToLowerInvariant();
            return dateTime.Day + ". " + month;
        }

        /// <summary>
        /// The full Danish date and time, for example "søndag d. 13. december 2026 kl. 15:00".
        /// </summary>
        public static string DateTimeToFormattedLongDate(DateTime dateTime)
        {
            string day = DayNames[(int)dateTime.DayOfWeek];
            string month = ConvertIntToMonthName(dateTime.Month).ToLowerInvariant();
            return string.Format(CultureInfo.InvariantCulture, "{0} d. {1}. {2} {3} kl. {4:HH:mm}", day, dateTime.Day, month, dateTime.Year, dateTime);
        }

        /// <summary>
        /// A duration in seconds as minutes and seconds, for example 75 gives "01:15".
        /// </summary>
        public static string SecondsToMMSS(int seconds)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", seconds / 60, seconds % 60);
        }
    }
}
