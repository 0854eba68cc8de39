using System;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Class BACnetObject_Header.
    /// </summary>
    class BACnetObject_Header : BACnetObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_Header"/> class.
        /// </summary>
        public BACnetObject_Header() : base() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="BACnetObject_Header"/> class.
        /// </summary>
        /// <param name="objID">The obj ID.</param>
        /// <param name="objName">Name of the obj.</param>
        /// <param name="description">The description.</param>
        /// <param name="alarming">if set to <c>true</c> [alarming].</param>
        public BACnetObject_Header(int objID, string objName, string description, bool alarming) : base(objID, objName, description, alarming)
        {
        }

        /// <summary>
        /// Create a BACnetIniSection of the actual object
        /// </summary>
        /// <returns>BACnetIniSection.</returns>
        public override BACnetIniSection createObject()
        {
            var bacnetIniSection = new BACnetIniSection("header");
            // The header gets the time of creation, so each run produces a different date line.
            var date = DateTime.Now;
            bacnetIniSection.Add("character_set", "ANSI");
            bacnetIniSection.Add("standard", "2004");
            bacnetIniSection.Add("name", ObjName);
            // The date uses a fixed day.month.year pattern, but the current culture can still
            // change the separators.
            bacnetIniSection.Add("date", date.ToString("dd.MM.yyyy HH:mm:ss"));
            // The key keeps its spelling as written, since readers of the section look it up by
            // this exact name.
            bacnetIniSection.Add("mayor-version", "4");
            bacnetIniSection.Add("minor-version", "0");
            bacnetIniSection.Add("modification-index", "0");
            return bacnetIniSection;
        }
    }
}
