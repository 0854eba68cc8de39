/*
 * Describes a BACnet binary input and renders it as an INI section of property keys. The stored
 * present-value, status-flags and reliability texts become %(...) references, and the
 * change-of-state and elapsed-time properties get fixed starting values. createObject also adds
 * the base object's active and inactive texts and, for alarming objects, a mostly fixed alarm
 * block around the notification class and alarm value.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Class BACnetObject_BI.
    /// </summary>
    class BACnetObject_BI : BACnetObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_BI"/> class.
        /// </summary>
        public BACnetObject_BI() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_BI"/> class.
        /// </summary>
        /// <param name="objID">The obj ID.</param>
        /// <param name="objName">Name of the obj.</param>
        /// <param name="description">The description.</param>
        /// <param name="presVal">The pres val.</param>
        /// <param name="reliability">The reliability.</param>
        /// <param name="alarming">if set to <c>true</c> [alarming].</param>
        public BACnetObject_BI(int objID, string objName, string description, string presVal, string reliability, bool alarming) : base(objID, objName, description, alarming)
        {
            PresentValue = presVal;
            // Empty reliability keeps the base class value, so createObject later falls back to
            // no-fault-detected.
            if (!String.IsNullOrEmpty(reliability))
            {
                Reliability = reliability;
            }
            ObjType = "binary-input";
        }

        /// <summary>
        /// Create a BACnetIniSection of the actual object
        /// </summary>
        /// <returns>BACnetIniSection.</returns>
        public override BACnetIniSection createObject()
        {
            // BI plus the object number, for example BI 12.
            var bacnetIniSection = new BACnetIniSection("BI " + ObjID.ToString());
            bacnetIniSection.Add("object-name", ObjName);
            // Unlike the analog input, the present value carries only the R suffix: %(X) || R.
            bacnetIniSection.Add("present-value", "%(" + PresentValue + ") || R");
            bacnetIniSection.Add("description", Description + " || WP");
            if (!String.IsNullOrEmpty(StatusFlags))
            {
                bacnetIniSection.Add("status-flags", "%(" + StatusFlags + ") || R");
            }
            if (String.IsNullOrEmpty(Reliability))
            {
                bacnetIniSection.Add("reliability", "no-fault-detected");
            }
            else
            {
                bacnetIniSection.Add("reliability", "%(" + Reliability + ") || R");
            }
            bacnetIniSection.Add("out-of-service", "FALSE || WP");
            bacnetIniSection.Add("polarity", "normal");
            bacnetIniSection.Add("inactive-text", TextInActive);
            bacnetIniSection.Add("active-text", TextActive);
            // The same all-unknown timestamp is used for each of the three change and reset times,
            // and each count and time starts at 0.
            bacnetIniSection.Add("change-of-state-time", "((?,?-?-?),(?:?:?.?))");
            bacnetIniSection.Add("change-of-state-count", "0 || W");
            bacnetIniSection.Add("time-of-state-count-reset", "((?,?-?-?),(?:?:?.?))");
            bacnetIniSection.Add("elapsed-active-time", "0 || W");
            bacnetIniSection.Add("time-of-active-time-reset", "((?,?-?-?),(?:?:?.?))");
            bacnetIniSection.Add("minimum-off-time", "0");
            bacnetIniSection.Add("minimum-on-time", "0");
            // For alarming objects, time-delay, event-enable and notify-type are fixed here
            // instead of taken from the base object as the analog input does.
            if (Alarming)
            {
                bacnetIniSection.Add("time-delay", "0");
                bacnetIniSection.Add("notification-class", NotificationClass + " || WP");
                bacnetIniSection.Add("alarm-value", AlarmValue);
                bacnetIniSection.Add("event-enable", "(1,1,1)");
                bacnetIniSection.Add("acked-transitions", "(1,1,1)");
                bacnetIniSection.Add("notify-type", "alarm");
                bacnetIniSection.Add("event-time-stamps", "((),(),())");
            }
            bacnetIniSection.Add("unsolicited_cov_enabled", "FALSE");
            return bacnetIniSection;
        }
    }
}
