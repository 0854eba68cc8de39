using System;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Class BACnetObject_AV.
    /// </summary>
    class BACnetObject_AV : BACnetObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_AV"/> class.
        /// </summary>
        public BACnetObject_AV() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_AV"/> class.
        /// </summary>
        /// <param name="objID">The obj ID.</param>
        /// <param name="objName">Name of the obj.</param>
        /// <param name="description">The description.</param>
        /// <param name="presVal">The pres val.</param>
        /// <param name="reliability">The reliability.</param>
        /// <param name="alarming">if set to <c>true</c> [alarming].</param>
        public BACnetObject_AV(int objID, string objName, string description, string presVal, string reliability, bool alarming) : base(objID, objName, description, alarming)
        {
            PresentValue = presVal;
            if (!String.IsNullOrEmpty(reliability))
            {
                Reliability = reliability;
            }
            ObjType = "analog-value";
        }

        /// <summary>
        /// Create a BACnetIniSection of the actual object
        /// </summary>
        /// <returns>BACnetIniSection.</returns>
        public override BACnetIniSection createObject()
        {
            var bacnetIniSection = new BACnetIniSection("AV " + ObjID.ToString());
            bacnetIniSection.Add("object-name", ObjName);
            // Unlike the analog input, the present value here is written with WS access.
            bacnetIniSection.Add("present-value", "%(" + PresentValue + ") || WS(10.0)");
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
            bacnetIniSection.Add("units", Units);
            bacnetIniSection.Add("cov-increment", "1");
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
                // Only the analog value adds event message texts to its alarm properties.
                bacnetIniSection.Add("event_message_text", "(Off-Normal,Fault,Normal)");
            }
            bacnetIniSection.Add("unsolicited_cov_enabled", "FALSE");
            return bacnetIniSection;
        }
    }
}
