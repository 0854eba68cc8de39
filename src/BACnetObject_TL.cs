/*
 * Builds the INI section for a trend log object named "TR " plus its ID, filling the logged
 * reference, log interval and client increment from base properties and the rest with fixed
 * values. Notification entries are only added when Alarming is true.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// BACnet Trendlog Objekt
    /// </summary>
    class BACnetObject_TL : BACnetObject
    {
        public BACnetObject_TL()
        {
        }

        /// <summary>
        /// Only the base fields are set here; ObjType stays null.
        /// </summary>
        public BACnetObject_TL(Int32 objID, string objName, string description, string presVal, bool alarming)
            : base(objID, objName, description, alarming)
        {
        }

        public override BACnetIniSection createObject()
        {
            // BACnetIniSection init
            BACnetIniSection ini = new BACnetIniSection("TR " + ObjID);
            // BACnetIniSection content
            ini.Add("object-name", ObjName);
            ini.Add("description", Description);
            ini.Add("# status-flags", "---");
            ini.Add("log-enable", "TRUE || W");
            ini.Add("start-time", "((?,?-?-?),(?:?:?.?)) || R");
            ini.Add("stop-time", "((?,?-?-?),(?:?:?.?)) || R");
            // Composes the reference from three base properties; for example type analog-input,
            // index 3 and property present-value give "((analog-input,3),present-value) || R".
            ini.Add("log-device-object-property", "((" + RefObjectType + "," + RefObjectIndex + ")," + RefObjectProperty + ") || R");
            // No space precedes the separator here, so a log interval of 60 is written as "60||
            // WP".
            ini.Add("log-interval", LogInterval + "|| WP");
            ini.Add("cov-resubscription-interval", "3600");
            ini.Add("client-cov-increment", ClientCOVInc);
            ini.Add("stop-when-full", "FALSE");
            ini.Add("buffer-size", "100");
            ini.Add("log-buffer", "SRAM");
            ini.Add("record-count", "0 || W");
            ini.Add("total-record-count", "0");
            // With Alarming false none of these notification entries appear, so the section
            // carries no notification class.
            if (Alarming)
            {
                ini.Add("notification-threshold", "80");
                ini.Add("records-since-notification", "0");
                ini.Add("last-notify-record", "0");
                ini.Add("notification-class", NotificationClass + " || WP");
                ini.Add("event-enable", EventEnable);
                ini.Add("acked-transitions", "(1,1,1)");
                ini.Add("notify-type", NotifyType);
                ini.Add("event-time-stamps", "((),(),())");
            }
            ini.Add("unsolicited_cov_enabled", "FALSE");
            return ini;
        }
    }
}
