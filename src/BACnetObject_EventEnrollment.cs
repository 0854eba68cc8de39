using System;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Class BACnetObject_EventEnrollment.
    /// </summary>
    class BACnetObject_EventEnrollment : BACnetObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_EventEnrollment"/> class.
        /// </summary>
        public BACnetObject_EventEnrollment() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_EventEnrollment"/> class.
        /// </summary>
        /// <param name="objID">The obj ID.</param>
        /// <param name="objName">Name of the obj.</param>
        /// <param name="description">The description.</param>
        /// <param name="alarming">if set to <c>true</c> [alarming].</param>
        public BACnetObject_EventEnrollment(int objID, string objName, string description, bool alarming) : base(objID, objName, description, alarming)
        {
        }

        /// <summary>
        /// Create a BACnetIniSection of the actual object
        /// </summary>
        /// <returns>BACnetIniSection.</returns>
        public override BACnetIniSection createObject()
        {
            // The section name has no object type prefix, only placeholders before the ID.
            var bacnetIniSection = new BACnetIniSection("?? " + ObjID.ToString());
            bacnetIniSection.Add("object-name", ObjName);
            bacnetIniSection.Add("description", Description);
            // Only time-delay depends on alarming for this object.
            if (Alarming)
            {
                bacnetIniSection.Add("time-delay", "0");
            }
            bacnetIniSection.Add("unsolicited_cov_enabled", "FALSE");
            return bacnetIniSection;
        }
    }
}
