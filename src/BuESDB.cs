using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace ElveRo.Evvotor.Converter
{
	/// <summary>
	/// Summary description for EvvoTor.
	/// </summary>
	public class EvvoTor
	{
		#region Konstanten aus der EvvoTor-DB

		/// <summary>
		/// These Typ codes apply only to non-P1 points. P1 points (IP_ID above LIMIT_IPID_P1) use
		/// the TYP_P1_ codes, which overlap these numbers, so Typ must always be read together with
		/// IP_ID.
		/// </summary>
		public const int TYP_ANALOG	                = 0;

		public const int TYP_DIGITAL                = 1;

		// some IPs need extra handling
		public const int TYP_P1_ANALOG_IMP          = 1; // Analoger P1-Wert INP (intern Daten von P1)
		public const int TYP_P1_ANALOG_OUT          = 2; // Analoger P1-Wert OUT (intern Daten nach P1)

		public const int TYP_P1_DIGITAL_IMP         = 3; // Digitaler P1-Wert INP (intern Daten von P1)
		public const int TYP_P1_DIGITAL_OUT         = 4; // Digitaler P1-Wert OUT (intern Daten nach P1)

		public const int TYP_P1_COUNTER             = 5; // PCD-Zähler

		/// <summary>
		/// The test is strict greater-than: 99999 is a normal point and 100000 is a P1 point.
		/// </summary>
		public const int LIMIT_IPID_P1				= 99999; // IP-IDs größer als diese sind P1 IPs

		/// <summary>
		/// PcdUse decides the object kind. Any value other than INPUT, OUTPUT or INOUT is reported
		/// as an unknown type and not converted.
		/// </summary>
		public const int PCDUSE_UNUSED = 0;
		public const int PCDUSE_INPUT  = 1;
		public const int PCDUSE_OUTPUT = 2;
		public const int PCDUSE_INOUT  = 3;

		// Grenzwerte Typ-nummern
		// 1 => less < 
		// 2 => minorEqual <=
		// 3 => Equal == not allowed for analogs

		// 4 => Bigger >= 
		// 5 => Greater >
		// 6 => N-mal greater (delta-Trend) not allowed for analogs

		public const int GRENZWERT_TYP_LESS             = 1;
		public const int GRENZWERT_TYP_LESS_OR_EQUAL    = 2;
		public const int GRENZWERT_TYP_EQUAL            = 3;
		public const int GRENZWERT_TYP_GREATER_OR_EQUAL = 4;
		public const int GRENZWERT_TYP_GREATER          = 5;
		public const int GRENZWERT_TYP_N_TIMES_GREATER  = 6;


		/// <summary>
		/// Return codes of the conversion methods; 0 means success.
		/// </summary>
		public const int ERR_EVVOTOR_INFO_UKNOWN_TYPE	   = 1001;
		public const int ERR_EVVOTOR_INFO_MISSING_FBOX_REFERENZ  = 1002;
		#endregion


		/// <summary>
		/// Constructor 
		/// </summary>
		public EvvoTor()
		{
		}

		/// <summary>
		/// Uses reflection to dump all Properties to stream
		/// Only Public Properties with a GetMethod will be
		/// processed.
		/// </summary>
		/// <param name="tw">A TextWriter</param>
		/// <param name="ident">Number of spaces at begin of line</param>
		public void Dump(TextWriter tw, int ident)
		{
			if (tw == null)
				tw = Console.Out;

			Type classType = this.GetType();

			// Find all Public Properties
			PropertyInfo[] propInfos = classType.GetProperties();

			// Preallocate the vlaue array
			string[] nameValue = new string[propInfos.Length];
			int idx = 0;

			StringBuilder identStr = new StringBuilder();
			// This loop counts ident down, so zero or a negative value gives no indentation.
			while (ident-- > 0)
				identStr.Append(" ");

			// For each public property valid for ToString
			foreach (PropertyInfo pi in propInfos)
			{
				// Every readable property must return a non-null value, because ToString is called
				// on the result.
				MethodInfo getM = pi.GetGetMethod();
				if (getM != null)
				{
					// Invoke "Object.Getter()" to get value
					object val = getM.Invoke(this, null);

					// Pre alocated array => processing faster
					nameValue.SetValue(string.Format("{0}:{1}", pi.Name, val.ToString()), idx++);
				}
			}

			// Write "value1, value2 ... value-n"
			tw.WriteLine(identStr.ToString() + string.Join(", ", nameValue));
			tw.Flush();
		}
	}


	/// <summary>
	/// Historie-Tabelle
	/// </summary>
	public class EvvoTor_Historie : EvvoTor
	{
		//INTEGER PRIMARY KEY AUTOINCREMENT,
		//INTEGER NOT NULL,
		//Datum TIMESTAMP NOT NULL,
		//REAL NOT NULL

		int				m_Hist_ID;
		int				m_IP_ID;
		string			m_Datum;
		double			m_Wert;

		/// <summary>
		/// Constructor 
		/// </summary>
		public EvvoTor_Historie(int Hist_ID, int IP_ID, string Datum, double Wert) 
		{
			m_Hist_ID			= Hist_ID;	
			m_IP_ID				= IP_ID;			
			m_Datum				= Datum;	
			m_Wert				= Wert;
		}

		public int			Hist_ID			{	get { return m_Hist_ID;		}}
		public int			IP_ID			{	get { return m_IP_ID; }}
		public string		Datum			{	get { return m_Datum;			}}
		public double		Wert			{   get	{ return m_Wert;			}}	
	}
}
