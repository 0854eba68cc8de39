/*
 * Builds the device object's ini section. The name and description come from the instance and the
 * location from the Location property; every other entry is a fixed literal. Only the default
 * constructor sets a location; the other leaves it to the base.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    class BACnetObject_Device : BACnetObject
    {

        #region Constructor

        public BACnetObject_Device()
            : base()
        {
            Location = "On earth";

        }

        public BACnetObject_Device(int objID, String objName, String description, Boolean alarming)
            : base(objID, objName, description, alarming)
        {
        }

        #endregion

        /// <summary>
        /// Create the section for the BACnet ini file
        /// </summary>
        /// <returns>The section object</returns>
        public override BACnetIniSection createObject()
        {
            // ID 1 gives the section name "DE 1".
            BACnetIniSection obj = new BACnetIniSection("DE " + ObjID.ToString());

            obj.Add("object-name", this.ObjName);
            obj.Add("description", this.Description);
            obj.Add("vendor-name", "SAIA ");
            obj.Add("vendor-identifier", "89 ");
            obj.Add("model-name", "PCD3");
            obj.Add("firmware-revision", "n.a. || R");
            obj.Add("application-software-version", "N.A.");
            // Location is read when the section is created, so a value set after construction is
            // the one written.
            obj.Add("location", Location);
            obj.Add("max-apdu-length-accepted", "1476");
            obj.Add("segmentation-supported", "0");
            obj.Add("max-segments-accepted", "16");
            obj.Add("apdu-segment-timeout", "2000");
            obj.Add("apdu-timeout", "3000");
            obj.Add("number-of-apdu-retries", "5");
            obj.Add("time-synchronization-recipients", "()");
            obj.Add("database-revision", "1");
            obj.Add("backup-failure-timeout", "60");
            obj.Add("time_sync_mode", "SLAVE");
            // The time zone entry is a fixed string and does not follow the machine's settings.
            obj.Add("time_zone", "CET-01CEST-02,M3.5.0/2,M10.5.0/2");

            return obj;
        }
    }
}
