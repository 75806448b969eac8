/*
 * Time helpers: FormatDurationString writes a video's length in seconds as the list labels show
 * it, "m:ss", or "h:mm:ss" from an hour up.
 */
using System;

namespace TaldeVik.Utils
{
    public static class TimeUtils
    {
        public static string FormatDurationString(int durationSeconds)
        {
            var duration = TimeSpan.FromSeconds(Math.Max(0, durationSeconds));

            if (duration.TotalHours >= 1)
            {
                return string.Format("{0}:{1:D2}:{2:D2}", (int) duration.TotalHours, duration.Minutes, duration.Seconds);
            }

            return string.Format("{0}:{1:D2}", duration.Minutes, duration.Seconds);
        }

        /// <summary>
        /// A date-time text (ISO 8601; without a zone it is taken as UTC) as milliseconds on the
        /// same scale as DateTime.UtcNow.Ticks / 10000.
        /// </summary>
        public static long ParseTimestamp(string timestamp)
        {
            DateTime dateTime = DateTime.Parse(timestamp, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
            return dateTime.Ticks / TimeSpan.TicksPerMillisecond;
        }
    }
}
