/*
 * Builds the INI section for a multi-value object named "MV " plus its ID, taking name,
 * description, present value and reliability from the base properties and writing fixed literals
 * for everything else.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    class BACnetObject_MV : BACnetObject
    {
        /// <summary>
        /// Leaves the object type null, unlike the parameter constructor.
        /// </summary>
        public BACnetObject_MV()
        {
        }

        public BACnetObject_MV(Int32 objID, string objName, string description, string presVal, bool alarming)
            : base(objID, objName, description, alarming)
        {
            PresentValue = presVal;
            ObjType = "multi-value";
        }

        public override BACnetIniSection createObject()
        {
            BACnetIniSection ini = new BACnetIniSection("MV " + ObjID);
            ini.Add("object-name", ObjName);
            // The present value is written as a reference wrapped in %( ) and marked read-only; a
            // null value yields "%() || R".
            ini.Add("present-value", "%(" + PresentValue + ") || R");
            ini.Add("description", Description + " || WP");
            ini.Add("status-flags", "(0,0,0,0)");
            ini.Add("event-state", "normal");
            if (String.IsNullOrEmpty(Reliability))
                ini.Add("reliability", "no-fault-detected");
            else
                ini.Add("reliability", "%(" + Reliability + ") || R");
            ini.Add("out-of-service", "FALSE || W"); 
            // The state count of 7 has to match the seven entries in state-text; alarm-values and
            // fault-values below refer to these state numbers.
            ini.Add("number-of-states", "7 || R");
            ini.Add("state-text", "(\"Aktiv\", \"Inaktiv\", \"Gestoert\", \"Neustart/Warmstart\", \"Kaltstart\", \"Kommunikationsfehler\", \"unbekannter Zustand\") || WP");
            ini.Add("time-delay", "1 || WP");

            // defaults
            ini.Add("notification-class", "0 || WP");
            ini.Add("alarm-values", "(2,4) || WP");
            ini.Add("fault-values", "(3,5,6,7) || WP");
            ini.Add("event-enable", "(1,1,1)");
            ini.Add("acked-transitions", "(1,1,1)");
            ini.Add("notify-type", "alarm");
            ini.Add("event-time-stamps", "((),(),())");
            ini.Add("unsolicited_cov_enabled", "FALSE");
            return ini;
        }
    }
}
