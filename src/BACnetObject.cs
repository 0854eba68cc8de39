/*
 * Holds the configurable BACnet properties shared by all object kinds as plain strings, preset by
 * the constructor to default values, and leaves it to subclasses to turn them into an INI section
 * by overriding createObject. A caller builds a concrete object through a subclass constructor,
 * adjusts properties through the pass-through setters, then calls createObject to get the section;
 * the base implementation yields null. Values are kept in the textual form written to the INI
 * file, such as parenthesised bit tuples, so no property parses or checks its content.
 */
using System;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Basisklasse für BACnet Objekte
    /// </summary>
    public abstract class BACnetObject
    {
        /// <summary>
        /// Set through the constructor or the Alarming property; the trend log object uses it to
        /// decide whether notification-related entries are written at all.
        /// </summary>
        private bool m_Alarming;

        /// <summary>
        /// Left null by the constructor and only filled in where a subclass assigns it, as the
        /// multi-value constructor does with "multi-value".
        /// </summary>
        private string m_ObjType;                   // BACnet object type (AI, AV, ...)
        private Int32 m_ObjID;                      // BACnet object ID
        /// <summary>
        /// The length limits noted here and on the description are not enforced anywhere in this
        /// class; the setters store whatever string they receive.
        /// </summary>
        private string m_ObjName;                   // <=33 Zeichen
        private string m_Description;               // <= 81 Zeichen
        /// <summary>
        /// Null by default; the multi-value object writes it wrapped as "%(" + value + ") || R", so
        /// a value of 12 becomes "%(12) || R".
        /// </summary>
        private string m_PresentValue;              // Aktueller Wert
        private string m_StatusFlags;               // Statusmeldung ("in alarm", "out of service", ...)
        private string m_NotificationClass;         // Notification class
        private string m_TimeDelay;                 // Time delay for alarming
        private string m_LimitEnable;               // Limit enable
        private string m_EventEnable;               // Event enable
        private string m_NotifyType;                // Notify Type (Alarm oder Event)
        /// <summary>
        /// Null by default, meaning no fault; the multi-value object writes "no-fault-detected"
        /// whenever this is null or empty and only otherwise the wrapped value.
        /// </summary>
        private string m_Reliability;	            // Verfuegbarkeit / Reliable	
        //AI
        private string m_maxPresVal;                // Oberer Grenzwert
        private string m_minPresVal;                // Unterer Grenzwert
        private string m_Units;                     // Units
        private string m_covIncrement;              // Delta
        private string m_HighLimit;                 // Oberes Limit
        private string m_LowLimit;                  // Unteres Limit
        private string m_Deadband;                  // Hysterese
        // BI
        private string m_AlarmValue;                // Wert bei dem Alarm signalisiert wird
        private string m_TextActive;                // Beschreibung für << 1 >>
        private string m_TextInActive;              // Beschreibung für << 0 >>
        // TL
        private string m_Location;                  // Loggingort
        private string m_RefObjectType;             // Referenz Objecttype
        private string m_RefObjectIndex;            // Referenz Object index
        private string m_RefObjectProperty;         // Referenz Object property
        private string m_LogInterval;               // Loginterval
        private string m_ClientCOVInc;              // Client cov increment

        /// <summary>
        /// Standard-Konstruktor
        /// </summary>
        public BACnetObject() : this(0, null, null, false)
        {
        }

        /// <summary>
        /// Parameter-Konstruktor
        /// </summary>
        /// <param name="objID"></param>
        /// <param name="objName"></param>
        /// <param name="description"></param>
        /// <param name="alarming"> true wenn Objekt alarmieren soll </param>
        public BACnetObject(Int32 objID, string objName, string description, bool alarming)
        {
            // The default constructor chains here with ID 0, null name and description and
            // alarming off, so every default below applies to it as well; name and description are
            // stored as given, null included.
            m_ObjType = null;
            m_ObjID = objID;
            m_ObjName = objName;
            m_Description = description;
            m_Alarming = alarming;
            // Allgemeine Default Objektwerte
            m_PresentValue = null;
            // The tuple strings are kept in INI notation, one digit per flag: four status flags
            // here, two limit bits and three event bits below.
            m_StatusFlags = "(0,0,0,0)";
            m_NotificationClass = "0";
            m_TimeDelay = "0";
            m_LimitEnable = "(1,1)";
            m_EventEnable = "(1,1,1)";
            m_NotifyType = "alarm";
            m_Reliability = null; //alle O.K. ist kein eintrag notwendig!
            // Analog range, limits and deadband are stored as text, so the upper bound 150.0 and
            // the lower bound -50 are never compared or parsed here.
            m_maxPresVal = "150.0";
            m_minPresVal = "-50";
            m_Units = "no-units";
            m_covIncrement = "1";
            m_HighLimit = "90";
            m_LowLimit = "5";
            m_Deadband = "2";
            m_AlarmValue = "1";
            m_TextActive = "Ein";
            m_TextInActive = "Aus";
            //Loging Objekte
            m_RefObjectType = "?";
            // Location gets no default and stays null until set; the question-mark placeholders
            // here feed the trend log reference, and left unchanged they produce "((?,?),?) || R"
            // for log-device-object-property.
            m_RefObjectIndex = "?";
            m_RefObjectProperty = "?";
            m_LogInterval = "0";
            m_ClientCOVInc = "1";
        }

        /// <summary>
        /// Erzeugt ein BACnet Objekt (abstrakte Klasse)
        /// </summary> 
        /// <returns></returns>
        public virtual BACnetIniSection createObject()
        {
            // Returning null is the fallback for any subclass without an override, so callers of
            // createObject have to allow for a null section.
            return null;
        }

        #region Properties

        /// <summary>
        /// All properties below are plain pass-throughs to the fields above with no validation, so
        /// a setter can also store null.
        /// </summary>
        public string ObjType
        {
            get { return m_ObjType; }
            set { m_ObjType = value; }
        }

        public Int32 ObjID
        {
            get { return m_ObjID; }
            set { m_ObjID = value; }
        }

        public string ObjName
        {
            get { return m_ObjName; }
            set { m_ObjName = value; }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        public bool Alarming
        {
            get { return m_Alarming; }
            set { m_Alarming = value; }
        }

        public string PresentValue
        {
            get { return m_PresentValue; }
            set { m_PresentValue = value; }
        }

        public string MinPresentValue
        {
            get { return m_minPresVal; }
            set { m_minPresVal = value; }
        }

        public string MaxPresentValue
        {
            get { return m_maxPresVal; }
            set { m_maxPresVal = value; }
        }

        public string COVincrement
        {
            get { return m_covIncrement; }
            set { m_covIncrement = value; }
        }

        public string AlarmValue
        {
            get { return m_AlarmValue; }
            set { m_AlarmValue = value; }
        }

        public string NotificationClass
        {
            get { return m_NotificationClass; }
            set { m_NotificationClass = value; }
        }

        public string TextActive
        {
            get { return m_TextActive; }
            set { m_TextActive = value; }
        }

        public string TextInActive
        {
            get { return m_TextInActive; }
            set { m_TextInActive = value; }
        }

        public string Units
        {
            get { return m_Units; }
            set { m_Units = value; }
        }

        public string StatusFlags
        {
            get { return m_StatusFlags; }
            set { m_StatusFlags = value; }
        }

        public string TimeDelay
        {
            get { return m_TimeDelay; }
            set { m_TimeDelay = value; }
        }

        public string HighLimit
        {
            get { return m_HighLimit; }
            set { m_HighLimit = value; }
        }

        public string LowLimit
        {
            get { return m_LowLimit; }
            set { m_LowLimit = value; }
        }

        public string Deadband
        {
            get { return m_Deadband; }
            set { m_Deadband = value; }
        }

        public string LimitEnable
        {
            get { return m_LimitEnable; }
            set { m_LimitEnable = value; }
        }

        public string EventEnable
        {
            get { return m_EventEnable; }
            set { m_EventEnable = value; }
        }

        public string NotifyType
        {
            get { return m_NotifyType; }
            set { m_NotifyType = value; }
        }

        public string Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        public string RefObjectType
        {
            get { return m_RefObjectType; }
            set { m_RefObjectType = value; }
        }

        public string RefObjectIndex
        {
            get { return m_RefObjectIndex; }
            set { m_RefObjectIndex = value; }
        }

        public string RefObjectProperty
        {
            get { return m_RefObjectProperty; }
            set { m_RefObjectProperty = value; }
        }

        public string LogInterval
        {
            get { return m_LogInterval; }
            set { m_LogInterval = value; }
        }

        public string ClientCOVInc
        {
            get { return m_ClientCOVInc; }
            set { m_ClientCOVInc = value; }
        }
        public string Reliability
        {
            get { return m_Reliability; }
            set { m_Reliability = value; }
        }
        #endregion
    }
}
