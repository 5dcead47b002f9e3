/*
 * Helpers that move a DateTime to the start of the next day and turn dates into strings and back.
 */
using System;

namespace System
{
    public static class DateTimeExtensions
    {
        public static TimeSpan Midnight => new TimeSpan(24, 0, 0);

        public static DateTime NextDay(this DateTime dateTime)
        {
            // At 18:30, 24h minus 18:30 adds 5:30, landing on 00:00 of the next day.
            var ts = Midnight - dateTime.TimeOfDay;
            return dateTime.Add(ts);
        }

        public static string Serialize(this DateTime dateTime)
        {
            return dateTime.ToString();
        }

        public static DateTime ParseDate(this string serializedDate)
        {
            return DateTime.Parse(serializedDate);
        }
    }
}
