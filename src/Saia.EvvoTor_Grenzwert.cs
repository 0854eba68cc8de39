/*
 * Loads limit-value rows from the GW table of an SQLite database file and wraps each in a
 * read-only record. Each constructor opens the file, runs its query, closes the file, then hands
 * the rows to init, which converts the columns by position into EvvoTor_Grenzwert objects. A
 * failed query leaves the collection empty and keeps the exception text in ErrorMessage. A failure
 * to open the file propagates to the caller. The collection offers a count, a range-checked
 * indexer and enumeration over the loaded list.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Klasse zum Zugriff auf die EvvoTor-Grenzwerte
    /// </summary>
    public class EvvoTor_GrenzwertCollection : IEnumerable<EvvoTor_Grenzwert>
    {
        /// <summary>
        /// Liste der EvvoTor-Grenzwerte
        /// </summary>
        private List<EvvoTor_Grenzwert> m_GrenzwertList;

        /// <summary>
        /// Fehlermeldung
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Alle Grenzwerte
        /// </summary>
        internal EvvoTor_GrenzwertCollection(string dbFileName)
        {
            // EvvoTor-Datenbank öffnen
            myDb myDb = new myDb(dbFileName);

            // Stays null if the query throws, which init treats as no rows.
            List<string[]> Q = null;
            // Open is outside the try, so a missing or unreadable file throws out of the
            // constructor instead of landing in ErrorMessage.
            myDb.Open();
            try
            {
                // Abfrage
                Q = myDb.Query("SELECT * FROM GW");
            }
            catch (Exception ex)
            {
                m_errorMessage = ex.Message;
            }
            finally
            {
                // Closes the connection on both the success and the failure path of the query.
                myDb.Close();
            }

            init(Q);
        }

        /// <summary>
        /// Fehlermeldung
        /// </summary>
        public string ErrorMessage
        {
            // Null when the query succeeded, because the field is assigned only in the catch
            // blocks.
            get { return m_errorMessage; }
        }

        /// <summary>
        /// Grenzwerte eines Punktes
        /// </summary>
        internal EvvoTor_GrenzwertCollection(string dbFileName, int IP_ID)
        {
            // EvvoTor-Datenbank öffnen
            myDb myDb = new myDb(dbFileName);

            List<string[]> Q = null;
            myDb.Open();
            // Both values are passed as strings and bound in order to the two placeholders, so
            // this selects the point's limits whose Zust is 0.
            try
            {
                // Abfrage
                Q = myDb.Query("SELECT * FROM GW WHERE IP_ID = ? AND Zust = ?", new string[] { IP_ID.ToString(), "0" });
            }
            catch (Exception ex)
            {
                m_errorMessage = ex.Message;
            }
            finally
            {
                myDb.Close();
            }

            init(Q);
        }

        /// <summary>
        /// Anzahl der Grenzwerte
        /// </summary>
        public int Count
        {
            get { return m_GrenzwertList.Count; }
        }

        /// <summary>
        /// Grenzwert mit Index
        /// </summary>
        public EvvoTor_Grenzwert this[int index]
        {
            get
            {
                // Bad indices throw IndexOutOfRangeException rather than the list's own exception
                // type.
                if (index < 0 || index >= m_GrenzwertList.Count)
                    throw new IndexOutOfRangeException();
                return m_GrenzwertList[index];
            }
        }

        /// <summary>
        /// Initialisieren
        /// </summary>
        /// <param name="Q"></param>
        private void init(List<string[]> Q)
        {
            m_GrenzwertList = new List<EvvoTor_Grenzwert>();
            // The list is created before this check, so after a failed query Count is 0 rather
            // than an error.
            if (Q == null)
                return;

            // Grenzwerte aus Abfrage übernehmen
            foreach (string[] item in Q)
            {
                // Ein Grenzwert
                EvvoTor_Grenzwert gw = new EvvoTor_Grenzwert(
                    Convert.ToInt32(item[0]), 
                    Convert.ToInt32(item[1]),
                    Convert.ToInt32(item[2]),
                    item[3],
                    Convert.ToDouble(item[4]),
                    Convert.ToInt32(item[5]),
                    Convert.ToInt32(item[6]),
                    Convert.ToInt32(item[7]),
                    Convert.ToInt32(item[8]),
                    Convert.ToInt32(item[9]));
                // Columns map by position: 0 to 2 and 5 to 9 are parsed as integers, 3 stays a
                // string and 4 is parsed as a double. A value that does not parse throws out of
                // init and out of the constructor.
                m_GrenzwertList.Add(gw);
            }
        }
        #region IEnumerable<EvvoTor_Grenzwert> Member

        public IEnumerator<EvvoTor_Grenzwert> GetEnumerator()
        {
            return m_GrenzwertList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Member

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Klasse zum Zugriff auf die EvvoTor-Grenzwerte
    /// </summary>
    public class EvvoTor_Grenzwert : EvvoTor
    {
        /// <summary>
        /// GW_ID Index in GW-Tabelle
        /// </summary>
        private int m_GW_ID;
        /// <summary>
        /// Arguments are stored as given, in the same order as the GW columns read by init.
        /// </summary>
        public EvvoTor_Grenzwert(int GW_ID, int IP_ID, int Prio, string Stufe, double Wert, int Zust, int Typ, int NKomma, int Quit, int Wiederholung)
        {
            this.m_GW_ID = GW_ID;
            this.m_IP_ID = IP_ID;
            this.m_Prio = Prio; 
            this.m_Stufe = Stufe; 
            this.m_Wert = Wert; 
            this.m_Zust = Zust; 
            this.m_Typ = Typ; 
            this.m_NKomma = NKomma; 
            this.m_Quit = Quit;
            this.m_Wiederholung = Wiederholung;

        }
        public int GW_ID { get { return m_GW_ID; } }
        public int IP_ID { get { return m_IP_ID; } }
        public int Prio { get { return m_Prio; } }
        public string Stufe { get { return m_Stufe; } }
        public double Wert { get { return m_Wert; } }
        public int Zust { get { return m_Zust; } }
        public int Typ { get { return m_Typ; } }
        public int NKomma { get { return m_NKomma; } }
        public int Quit { get { return m_Quit; } }
        public int Wiederholung { get { return m_Wiederholung; } }
        private int m_IP_ID;
        private int m_Prio;
        private string m_Stufe;
        private double m_Wert;
        private int m_Zust;
        private int m_Typ;
        private int m_NKomma;
        private int m_Quit;
        private int m_Wiederholung;
    }
}
