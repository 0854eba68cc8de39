/*
 * Loads rows of the Historie table from an SQLite file into a list of EvvoTor_Historie, either
 * every row or only those of one IP_ID, and exposes them by index and by enumeration. A failing
 * query is caught and its message kept in ErrorMessage, which leaves the list empty instead of
 * throwing.
 */
using System.Data.SQLite;
using System.Collections.Generic;
using System.Collections;

//Historie_ID    INTEGER PRIMARY KEY AUTOINCREMENT,
//IP_ID          INTEGER NOT NULL,
//Datum          TIMESTAMP NOT NULL,
//Wert           REAL NOT NULL

namespace ElveRo.Evvotor.Converter
{
	public class EvvoTor_HistorieCollection : IEnumerable<EvvoTor_Historie>
	{
		private List<EvvoTor_Historie>	m_HistorieList;
		private string				m_errorMessage;


		internal EvvoTor_HistorieCollection(string dbFileName)
		{
			myDb db = new myDb(dbFileName);
			List<string[]> Q = null;

			db.Open();
			try
			{
				Q = db.Query("SELECT * FROM Historie");
			}
			catch(System.Exception ex)
			{
				m_errorMessage = ex.Message;
			}
			finally
			{
				db.Close();
			}

			// Handle SQL Error of Client DLL
			init(Q);
		}


		internal EvvoTor_HistorieCollection(string dbFileName, int IP_ID)
		{
			myDb db = new myDb(dbFileName);
			List<string[]> Q = null;

			db.Open();
			try
			{
				// The IP_ID is bound to the "?" placeholder as a string, not inserted into the SQL
				// text.
				Q = db.Query("SELECT * FROM Historie WHERE IP_ID = ?", new string[] { IP_ID.ToString() });
			}
			catch (System.Exception ex)
			{
				m_errorMessage = ex.Message;
			}
			finally
			{
				db.Close();
			}

			// Handle SQL Error of Client DLL
			init(Q);
		}


		public string ErrorMessage
		{ 
			get{ return m_errorMessage; }	
		}


		/// <summary>
		/// Ermittelt die Anzahl
		/// </summary>
		public int Count
		{
			get { return m_HistorieList.Count; }
		}


		public EvvoTor_Historie this [int index]
		{
			get
			{
				// Throws IndexOutOfRangeException itself, rather than the exception List would
				// raise.
				if (index < 0 || index >= m_HistorieList.Count)
					throw new System.IndexOutOfRangeException();

				return m_HistorieList[index];
			}
		}


		private void init(List<string[]> Q)
		{
			// Create an empty List<>
			m_HistorieList = new List<EvvoTor_Historie>();
			if (Q == null)
				return;

			EvvoTor_Historie HistorieInfo;	
			foreach (string[] row in Q)
			{
				// Columns are read by position, so SELECT * must return Historie_ID, IP_ID, Datum
				// and Wert in this order; Datum stays text and Wert is parsed with the current
				// culture.
				HistorieInfo = new EvvoTor_Historie(System.Convert.ToInt32(row[ 0]),	// Hist_ID
											System.Convert.ToInt32(row[ 1]),		// IP_ID
											row[ 2],								// Datum
											System.Convert.ToDouble(row[ 3]));		// Wert;

				m_HistorieList.Add(HistorieInfo);
			}
		}


		public IEnumerator<EvvoTor_Historie> GetEnumerator()
		{
			return m_HistorieList.GetEnumerator();
		}


		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

}
