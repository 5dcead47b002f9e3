/*
 * Shared TimeSpan asset that mirrors its value as text in a serialized field, updated after each
 * change notification. GetNew creates a runtime instance and calls Set on it, so the text is
 * filled in straight away.
 */
using System;
using UnityEngine;

namespace Values
{
    [CreateAssetMenu(menuName = "Rentetor/Values/TimeSpan")]
    public class TimeSpanValue : Value<TimeSpan>
    {
        [SerializeField] private string _formattedValue = string.Empty;

        protected override void CallOnValueChanged()
        {
            base.CallOnValueChanged();
            // Runs after the listeners, so while they are being notified the text still shows the
            // previous value.
            _formattedValue = _value.ToString();
        }
        
        public static TimeSpanValue GetNew(TimeSpan date)
        {
            TimeSpanValue dateValue = CreateInstance<TimeSpanValue>();
            dateValue.Set(date);
            return dateValue;
        }
    }
}
