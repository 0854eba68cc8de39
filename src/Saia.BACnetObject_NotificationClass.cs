/*
 * Builds the ini section for a notification class, whose class number is its own object ID and
 * whose priority comes from the Priority property.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    class BACnetObject_NotificationClass : BACnetObject
    {
        #region Member variables

        private String m_priority;
	
        #endregion

        #region Constructor

        public BACnetObject_NotificationClass()
            : base()
        {
        }

        public BACnetObject_NotificationClass(int objID, String objName, String description, Boolean alarming)
            : base(objID, objName, description, alarming)
        {
            // Only this constructor sets an empty priority. The default one leaves the field null,
            // which the concatenation below still renders as " || R".
            this.m_priority = "";
        }

        #endregion

        /// <summary>
        /// Create the section for the BACnet ini file
        /// </summary>
        /// <returns>The section object</returns>
        public override BACnetIniSection createObject()
        {
            BACnetIniSection obj = new BACnetIniSection("NC " + ObjID.ToString());

            obj.Add("object-name", this.ObjName);
            obj.Add("description", this.Description + " || W");
            // ID 5 produces "5 || R".
            obj.Add("notification-class", this.ObjID + " || R");
            // An unset Priority yields just " || R", and Priority "3" yields "3 || R".
            obj.Add("priority", this.Priority + " || R");
            obj.Add("ack-required", "(1,1,1)");
            obj.Add("recipient-list", "() || WP(512)");
            obj.Add("unsolicited_cov_enabled", "FALSE");

            return obj;
        }

        public string Priority
        {
            get { return m_priority; }
            set { m_priority = value; }
        }
    }
}
