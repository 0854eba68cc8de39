/*
 * Loads the SubSys table from a database file into a list of read-only sub-system records that can
 * be counted, indexed and enumerated. Each constructor opens the database, runs one query, records
 * a query exception's message instead of rethrowing it, closes the database and then builds the
 * list from whatever rows came back. A failed query therefore leaves an empty collection with
 * ErrorMessage set, while a successful one leaves ErrorMessage null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Erstellt eine Unter-Anlage für jede Zeile in der übergebenen Datenbank
    /// </summary>
    public class EvvoTor_SubSysCollection : IEnumerable<EvvoTor_SubSys>
    {
        private List<EvvoTor_SubSys> m_SubSysList;
        private readonly string m_errorMessage;

        /// <summary>
        /// Liest eine Datenbank aus und extrahiert die vorhandene SubSys Tabelle
        /// </summary>
        /// <param name="dbFileName">Pfad zur Datenbankdatei</param>
        internal EvvoTor_SubSysCollection(string dbFileName)
        {
            myDb db = new myDb(dbFileName);
            List<string[]> Q = null;
            // Open is called outside the try block, so an exception while opening propagates to
            // the caller instead of being recorded.
            db.Open();
            try
            {
                Q = db.Query("SELECT * FROM SubSys");
            }
            catch (Exception e)
            {
                m_errorMessage = e.Message;
            }
            finally
            {
                db.Close();
            }
            // Runs even after a failed query, with Q still null, so the list always exists and
            // Count returns 0 rather than throwing.
            init(Q);
        }

        internal EvvoTor_SubSysCollection(string dbFileName, bool bOwn) 
        {
            myDb db = new myDb(dbFileName);
            List<string[]> Q = null;
            db.Open();
            try
            {
                // bOwn true selects only the row with SubSys_ID 1, false selects every other row.
                Q = db.Query(bOwn ? "SELECT * FROM SubSys WHERE SubSys_ID == 1" : "SELECT * FROM SubSys WHERE SubSys_ID != 1");
            }
            catch (Exception e)
            {
                m_errorMessage = e.Message;
            }
            finally
            {
                db.Close();
            }
            init(Q);
        }

        public string ErrorMessage
        {
            get {return m_errorMessage;}
        }

        public int Count
        {
            get { return m_SubSysList.Count; }
        }

        public EvvoTor_SubSys this[int index]
        {
            get
            {
                // Out-of-range indices raise IndexOutOfRangeException, so index 3 on a
                // three-element collection throws.
                if (index < 0 || index >= m_SubSysList.Count)
                    throw new IndexOutOfRangeException();

                return m_SubSysList[index];
            }
        }

        private void init(List<string[]> Q)
        {
            m_SubSysList = new List<EvvoTor_SubSys>();
            if (Q == null)
                return;

            EvvoTor_SubSys ss;

            // Alle Zeilen durchlaufen
            foreach (string[] row in Q)
            {
                // Columns are read by position, so the table must keep the order SubSys_ID,
                // IP_Start, IP_Ende, Zust, Typ, Anzeige, Bez, Ort; non-numeric text in the first
                // five columns makes Convert.ToInt32 throw a FormatException, which is not caught
                // here.
                ss = new EvvoTor_SubSys(Convert.ToInt32(row[0]), Convert.ToInt32(row[1]), Convert.ToInt32(row[2]), Convert.ToInt32(row[3]), Convert.ToInt32(row[4]), row[5], row[6], row[7]);
                m_SubSysList.Add(ss);
            }
        }

        public IEnumerator<EvvoTor_SubSys> GetEnumerator()
        {
            return m_SubSysList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Diese ist eine Unter-Anlage des Gesamtsystems (Datenbankentry)
    /// </summary>
    public class EvvoTor_SubSys : EvvoTor
    {
        /// <summary>
        /// Each instance holds one SubSys row; the constructor copies the values and every property
        /// is read-only, so a record cannot change after the collection builds it.
        /// </summary>
        private int m_SubSys_ID;
        private int m_IP_Start;
        private int m_IP_Ende;
        private int m_Zust;
        private int m_Typ;
        private string m_Anzeige;
        private string m_Bez;
        private string m_Ort;

        public EvvoTor_SubSys(int SubSys_ID, int IP_Start, int IP_Ende, int Zust, int Typ, string Anzeige, string Bez, string Ort)
        {
            m_SubSys_ID = SubSys_ID;
            m_IP_Start = IP_Start;
            m_IP_Ende = IP_Ende;
            m_Zust = Zust;
            m_Typ = Typ;
            m_Anzeige = Anzeige;
            m_Bez = Bez;
            m_Ort = Ort;
        }

        public int SubSys_ID
        {
            get { return m_SubSys_ID; }
        }

        public int IP_Start
        {
            get { return m_IP_Start; }
        }

        public int IP_Ende
        {
            get { return m_IP_Ende; }
        }

        public int Zust
        {
            get { return m_Zust; }
        }

        public int Typ
        {
            get { return m_Typ; }
        }

        public string Anzeige
        {
            get { return m_Anzeige; }
        }

        public string Bez
        {
            get { return m_Bez; }
        }

        public string Ort
        {
            get { return m_Ort; }
        }
    }
}
