/*
 * Turns one binary value point into a named ini section of BACnet property entries. The
 * constructor fixes the object type and stores the value and reliability references. createObject
 * later reads those along with the inherited name, description, text and alarm fields, and adds
 * the alarm-related entries only for alarming objects.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    class BACnetObject_BV : BACnetObject
    {
        #region Constructor

        public BACnetObject_BV()
            : base()
        {
        }

        public BACnetObject_BV(int objID, String objName, String description, String presVal, String reliability, Boolean alarming)
            : base(objID, objName, description, alarming)
        {
            PresentValue = presVal;

            // When the argument is null or empty, Reliability keeps whatever the base holds, and
            // createObject may then emit the fixed no-fault entry.
            if (!String.IsNullOrEmpty(reliability))
                Reliability = reliability;
            
            ObjType = "binary-value";
        }

        #endregion

        /// <summary>
        /// Create the section for the BACnet ini file
        /// </summary>
        /// <returns>The section object</returns>
        public override BACnetIniSection createObject()
        {
            // The section name is the prefix plus the object ID, so ID 12 gives "BV 12".
            BACnetIniSection obj = new BACnetIniSection("BV " + ObjID.ToString());

            obj.Add("object-name", this.ObjName);
            // The reference is wrapped in the %() form, so PresentValue "Flag1" becomes "%(Flag1)
            // || W".
            obj.Add("present-value", "%(" + this.PresentValue + ") || W");
            obj.Add("description", this.Description + " || WP");
            if (!String.IsNullOrEmpty(StatusFlags))
                obj.Add("status-flags", "%(" + this.StatusFlags + ") || R");
            if (String.IsNullOrEmpty(Reliability))
                obj.Add("reliability", "no-fault-detected");
            else
                obj.Add("reliability", "%(" + this.Reliability + ") || R");
            obj.Add("out-of-service", "FALSE || WP");
            obj.Add("inactive-text", this.TextInActive);
            obj.Add("active-text", this.TextActive);
            obj.Add("change-of-state-time", "((?,?-?-?),(?:?:?.?))");
            obj.Add("change-of-state-count", "0 || W");
            obj.Add("time-of-state-count-reset", "((?,?-?-?),(?:?:?.?))");
            obj.Add("elapsed-active-time", "0 || W");
            obj.Add("time-of-active-time-reset", "((?,?-?-?),(?:?:?.?))");
            obj.Add("minimum-off-time", "0");
            obj.Add("minimum-on-time", "0");


            // These seven entries are written only when Alarming is true, using the inherited
            // notification class and alarm value.
            if (this.Alarming)
            {
                obj.Add("time-delay", "0");
                obj.Add("notification-class", this.NotificationClass + " || WP");
                obj.Add("alarm-value", this.AlarmValue);
                obj.Add("event-enable", "(1,1,1)");
                obj.Add("acked-transitions", "(1,1,1)");
                obj.Add("notify-type", "alarm");
                obj.Add("event-time-stamps", "((),(),())");
            }

            obj.Add("unsolicited_cov_enabled", "FALSE");

            return obj;
        }
    }
}
