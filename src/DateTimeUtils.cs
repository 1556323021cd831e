/*
 * Parses and formats dates and durations. It offers a lenient parse that falls back to
 * default(DateTime), two duration formatters and a later-of-two-dates helper. One formatter works
 * clock-style from seconds and the other word-style from milliseconds. Both split a total into
 * days, hours, minutes and seconds by repeated division and subtraction.
 */
using System;
using System.Text;

namespace branelor
{
    public static class DateTimeUtils
    {   /// <summary>
        /// <para>DateTime.TryParse() doesn't always recognize a MySQL DB datetime string as representing a valid datetime.</para>
        /// <para>This convenience method wraps the TryParse() method and returns default(DateTime) when parsing fails.</para>
        /// </summary>
        /// <param name="s">A DateTime string, obtainable from a MySQL database</param>
        /// <returns>Equivalent DateTime instance. If s is null or cannot be parsed into a valid DateTime, then DateTime.MinValue is returned.</returns>
        public static DateTime FromString_Database(string s)
        {
            // TryParse uses the current culture's formats, so whether a given string parses can
            // vary with the machine's culture settings.
            return DateTime.TryParse(s, out DateTime dt) ? dt : default;
        }

        /// <summary>
        /// The cast truncates toward zero, so 59.9 seconds formats as "00:59".
        /// </summary>
        public static string FormatTime(double seconds) =>
            FormatTime((long)seconds);

        /// <summary>
        /// Peels off whole days, hours, minutes and seconds in turn, leaving any remainder,
        /// including fractions, in ms. For example, 90061500 gives "1 day 1 hour 1 minute 01 second
        /// 500 ms". With showMs true, an input of zero or less gives an empty string.
        /// </summary>
        public static string FormattedTimeFromMs(decimal ms, bool briefUnits = false, bool showMs = true, bool padSingleSecDigits = true)
        {
            decimal msPerUnit = 1000 * 60 * 60 * 24;
            long wholeUnits = (long)(ms / msPerUnit);
            long days = 0, hours = 0, minutes = 0, seconds = 0;
            if (wholeUnits >= 1)
            {
                days = wholeUnits;
                ms -= msPerUnit * days;
            }
            msPerUnit = 1000 * 60 * 60;
            wholeUnits = (long)(ms / msPerUnit);
            if (wholeUnits >= 1)
            {
                hours = wholeUnits;
                ms -= msPerUnit * hours;
            }
            msPerUnit = 1000 * 60;
            wholeUnits = (long)(ms / msPerUnit);
            if (wholeUnits >= 1)
            {
                minutes = wholeUnits;
                ms -= msPerUnit * minutes;
            }
            msPerUnit = 1000;
            wholeUnits = (long)(ms / msPerUnit);
            if (wholeUnits >= 1)
            {
                seconds = wholeUnits;
                ms -= msPerUnit * seconds;
            }

            StringBuilder sb = new StringBuilder();
            if (days > 0)
                sb.Append(days).Append(briefUnits ? "d" : days > 1 ? " days" : " day");
            if (hours > 0)
                sb.Append(sb.Length > 0 ? " " : "").Append(hours).Append(briefUnits ? "h" : hours > 1 ? " hours" : " hour");
            if (minutes > 0)
                sb.Append(sb.Length > 0 ? " " : "").Append(minutes).Append(briefUnits ? "m" : minutes > 1 ? " minutes" : " minute");
            // When showMs is false, the seconds part is always written, even when it is zero, so
            // the result is never empty.
            if (!showMs || seconds > 0)
                sb.Append(sb.Length > 0 ? " " : "").Append(string.Format("{0:"+(padSingleSecDigits ? "00" : "")+"}", seconds)).Append(briefUnits ? "s" : seconds > 1 ? " seconds" : " second");
            if (showMs)
            { 
                if (ms > 0)
                    sb.Append(sb.Length > 0 ? " " : "").Append(ms).Append(" ms");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Formats clock-style: 90061 gives "1:01:01:01" and 59 gives "00:59". Hours appear
        /// whenever days do, even as 00, and days are never padded.
        /// </summary>
        public static string FormatTime(long totalSeconds)
        {
            long days = totalSeconds / (3600 * 24);
            totalSeconds -= days * 3600 * 24;
            long hours = totalSeconds / 3600;
            totalSeconds -= hours * 3600;
            long minutes = totalSeconds / 60;
            totalSeconds -= minutes * 60;
            long seconds = totalSeconds;

            StringBuilder sb = new StringBuilder();
            if (days > 0)
                sb.Append(days).Append(":");
            if (sb.Length > 0 || hours > 0)
                sb.Append(string.Format("{0:00}", hours)).Append(":");
            sb.Append(string.Format("{0:00}", minutes)).Append(":");
            sb.Append(string.Format("{0:00}", seconds));

            return sb.ToString();
        }

        /// <summary>
        /// Returns the first argument when the two values are equal.
        /// </summary>
        public static DateTime Max(DateTime max, DateTime dateTime)
        {
            return max >= dateTime ? max : dateTime;
        }
    }
}
