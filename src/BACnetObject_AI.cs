/*
 * Describes a BACnet analog input and renders it as an INI section of property keys. Stored texts
 * are wrapped as %(...) followed by an access suffix after ||, and the remaining properties get
 * fixed defaults. The constructor records the present-value and reliability texts, and
 * createObject combines them with the unit, limit and alarm settings held by the base class.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Class BACnetObject_AI.
    /// </summary>
    class BACnetObject_AI : BACnetObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_AI"/> class.
        /// </summary>
        public BACnetObject_AI() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_AI"/> class.
        /// </summary>
        /// <param name="objID">The obj ID.</param>
        /// <param name="objName">Name of the obj.</param>
        /// <param name="description">The description.</param>
        /// <param name="presVal">The pres val.</param>
        /// <param name="reliability">The reliability.</param>
        /// <param name="alarming">if set to <c>true</c> [alarming].</param>
        public BACnetObject_AI(int objID, string objName, string description, string presVal, string reliability, bool alarming) : base(objID, objName, description, alarming)
        {
            PresentValue = presVal;
            // An empty reliability leaves the base class value in place; createObject checks it to
            // choose between a %(...) reference and the fixed no-fault-detected text.
            if (!String.IsNullOrEmpty(reliability))
            {
                Reliability = reliability;
            }
            ObjType = "analog-input";
        }

        /// <summary>
        /// Create a BACnetIniSection of the actual object
        /// </summary>
        /// <returns>BACnetIniSection.</returns>
        public override BACnetIniSection createObject()
        {
            // The section name is the type tag plus the number, so object 7 becomes the section AI
            // 7.
            var bacnetIniSection = new BACnetIniSection("AI " + ObjID.ToString());
            bacnetIniSection.Add("object-name", ObjName);
            // A PresentValue of X is written as %(X) || RS(10.0).
            bacnetIniSection.Add("present-value", "%(" + PresentValue + ") || RS(10.0)");
            bacnetIniSection.Add("description", Description + " || WP");
            // status-flags is written only when the base object carries a status-flags text.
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
            bacnetIniSection.Add("update-interval", "1");
            bacnetIniSection.Add("units", Units);
            bacnetIniSection.Add("min-pres-value", MinPresentValue);
            bacnetIniSection.Add("max-pres-value", MaxPresentValue);
            bacnetIniSection.Add("resolution", "0.1");
            bacnetIniSection.Add("cov-increment", "1");
            // Alarm properties appear only for alarming objects; acked-transitions and
            // event-time-stamps are fixed texts, and the rest comes from the base object.
            if (Alarming)
            {
                bacnetIniSection.Add("time-delay", TimeDelay);
                bacnetIniSection.Add("notification-class", NotificationClass + " || WP");
                bacnetIniSection.Add("high-limit", HighLimit);
                bacnetIniSection.Add("low-limit", LowLimit);
                bacnetIniSection.Add("deadband", Deadband);
                bacnetIniSection.Add("limit-enable", LimitEnable);
                bacnetIniSection.Add("event-enable", EventEnable);
                bacnetIniSection.Add("acked-transitions", "(1,1,1)");
                bacnetIniSection.Add("notify-type", NotifyType);
                bacnetIniSection.Add("event-time-stamps", "((),(),())");
            }
            bacnetIniSection.Add("unsolicited_cov_enabled", "FALSE");
            return bacnetIniSection;
        }
    }
}
