/*
 * Shared DateTime asset that also keeps a readable text copy of its value in a serialized field.
 * Each change that goes through CallOnValueChanged first notifies listeners and then rewrites that
 * text as the short date and short time joined by a dash. The static factories create a runtime
 * instance and call Set on it, so the text is filled in straight away.
 */
using UnityEngine;
using System;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/DateTime")]
    public class DateTimeValue : Value<DateTime>
    {
        /// <summary>
        /// Refreshed only on change notifications, so it stays empty until the first Set.
        /// </summary>
        [SerializeField] private string _formattedValue = string.Empty;


        // STATIC METHODS -------------------------------------------------------------------------

        public static DateTimeValue GetNew(DateTime date)
        {
            DateTimeValue dateValue = CreateInstance<DateTimeValue>();
            dateValue.Set(date);
            return dateValue;
        }

        public static DateTimeValue GetNew(string date)
        {
            DateTimeValue dateValue = CreateInstance<DateTimeValue>();
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // parse.
            dateValue.Set(DateTime.Parse(date));
            return dateValue;
        }


        // VALUE PROCESS --------------------------------------------------------------------------

        protected override void CallOnValueChanged()
        {
            base.CallOnValueChanged();
            // This runs after the listeners, so while they are being notified the text still shows
            // the previous value.
            _formattedValue = TimeFormat(_value);
        }

        private string TimeFormat(DateTime dateTime)
        {
            return $"{dateTime.ToShortDateString()} - {dateTime.ToShortTimeString()}";
        }
    }
}
