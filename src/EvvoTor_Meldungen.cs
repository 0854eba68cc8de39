/*
 * Holds one record's eleven values. The constructor sets them once, and read-only getters return
 * them; no member shown here writes a field after construction.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;

namespace ElveRo.Evvotor.Converter
{
	public class EvvoTor_Meldungen : EvvoTor
	{
		private int m_Meld_ID;
		private int m_USt_ID;
		private int m_Prio;
		private int m_Typ;
		/// <summary>
		/// Kept as the string given; no parsing or format check happens here.
		/// </summary>
		private string m_Datum;
		private int m_SubSys_ID;
		private int m_IP_ID;
		private int m_GW_ID;
		private double m_M_Wert;
		private double m_G_Wert;
		private string m_Text;

		/// <summary>
		/// Copies each argument into its matching field without validation, so null strings for
		/// Datum or Text are stored as they are.
		/// </summary>
		public EvvoTor_Meldungen(int Meld_ID, int USt_ID, int Prio, int Typ, string Datum, int SubSys_ID, int IP_ID, int GW_ID, double M_Wert, double G_Wert, string Text)
		{

			m_Meld_ID = Meld_ID;
			m_USt_ID = USt_ID;
			m_Prio = Prio;
			m_Typ = Typ;
			m_Datum = Datum;
			m_SubSys_ID = SubSys_ID;
			m_IP_ID = IP_ID;
			m_GW_ID = GW_ID;
			m_M_Wert = M_Wert;
			m_G_Wert = G_Wert;
			m_Text = Text;

		}

		public int Meld_ID
		{
			get
			{
				return m_Meld_ID;
			}
		}

		public int USt_ID
		{
			get
			{
				return m_USt_ID;
			}
		}

		public int Prio
		{
			get
			{
				return m_Prio;
			}
		}

		public int Typ
		{
			get
			{
				return m_Typ;
			}
		}

		public string Datum
		{
			get
			{
				return m_Datum;
			}
		}

		/// <summary>
		/// The property is named SubSys, but it returns the value passed in as SubSys_ID.
		/// </summary>
		public int SubSys
		{
			get
			{
				return m_SubSys_ID;
			}
		}

		public int IP_ID
		{
			get
			{
				return m_IP_ID;
			}
		}
		public int GW_ID
		{
			get
			{
				return m_GW_ID;
			}
		}

		public double M_Wert
		{
			get
			{
				return m_M_Wert;
			}
		}
		public double G_Wert
		{
			get
			{
				return m_G_Wert;
			}
		}

		public string Text
		{
			get
			{
				return m_Text;
			}
		}

	}
}
