/*
 * Loads every row of the Ust table from an SQLite database into read-only EvvoTor_Ust objects and
 * offers them by index and by enumeration. The constructor opens the database, runs the query,
 * closes the connection whether or not the query throws, and only then converts the rows. A failed
 * query leaves the collection empty and puts its message in ErrorMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Class to hold a collection of Ust
    /// </summary>
    public class EvvoTor_UstCollection : IEnumerable<EvvoTor_Ust>
    {
        private readonly List<EvvoTor_Ust> m_UstList;
        /// <summary>
        /// Null unless the query threw; this is what tells a failed read from an empty table, since
        /// both give Count 0.
        /// </summary>
        private string m_errorMessage;

        internal EvvoTor_UstCollection(string dbFileName)
        {
            var sqliteDataBase = new myDb(dbFileName);

            // Stays null when the query throws, and init treats that as no rows.
            List<string[]> listQuery = null;
            sqliteDataBase.Open();
            try
            {
                listQuery = sqliteDataBase.Query("SELECT * FROM Ust");
            }
            catch (Exception e)
            {
                m_errorMessage = e.Message;
            }
            finally
            {
                sqliteDataBase.Close();
            }

            // Created after the query so that the list exists even when the read failed; Count and
            // enumeration then see zero items.
            this.m_UstList = new List<EvvoTor_Ust>();
            init(listQuery);
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
        }

        public int Count
        {
            get { return m_UstList.Count; }
        }

        public EvvoTor_Ust this[int index]
        {
            get
            {
                // Bounds are checked here and reported as IndexOutOfRangeException instead of the
                // List's own exception.
                if (index < 0 || index >= m_UstList.Count)
                    throw new IndexOutOfRangeException();
                return m_UstList[index];
            }
        }

        private void init(List<string[]> Q)
        {
            if (Q == null)
                return;

            foreach (var row in Q)
            {
                // Columns are taken by position in the order of the EvvoTor_Ust constructor
                // parameters, from USt_ID to LC_Zyklus. Columns 0, 6 and 8 are parsed as integers:
                // a null gives 0, and non-numeric text throws FormatException out of the
                // collection constructor.
                var ust = new EvvoTor_Ust
                (
                    Convert.ToInt32(row[0]),
                    row[1], row[2], row[3], row[4], row[5],
                    Convert.ToInt32(row[6]), row[7],
                    Convert.ToInt32(row[8])
                );
                m_UstList.Add(ust);
            }
        }

        public IEnumerator<EvvoTor_Ust> GetEnumerator()
        {
            return this.m_UstList.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Class to hold the data returned from a select on sqlite table "Ust"
    /// </summary>
    public class EvvoTor_Ust : EvvoTor
    {
        /// <summary>
        /// Values are fixed at construction and exposed only through get-only properties.
        /// </summary>
        private readonly int m_USt_ID;
        private readonly string m_Bez;
        private readonly string m_Ort;
        private readonly string m_Nummer;
        private readonly string m_Version;
        private readonly string m_LSt_Nummer;
        private readonly int m_Zust;
        private readonly string m_L_Meldung;
        private readonly int m_LC_Zyklus;

        public EvvoTor_Ust(int USt_ID, string Bez, string Ort, string Nummer, string Version, string LSt_Nummer, int Zust,
            string L_Meldung, int LC_Zyklus)
        {
            m_USt_ID = USt_ID;
            m_Bez = Bez;
            m_Ort = Ort;
            m_Nummer = Nummer;
            m_Version = Version;
            m_LSt_Nummer = LSt_Nummer;
            m_Zust = Zust;
            m_L_Meldung = L_Meldung;
            m_LC_Zyklus = LC_Zyklus;
        }

        public Int32 USt_ID
        {
            get { return m_USt_ID; }
        }

        public string Bez
        {
            get { return m_Bez; }
        }

        public string Ort
        {
            get { return m_Ort; }
        }

        public string Nummer
        {
            get { return m_Nummer; }
        }

        public string Version
        {
            get { return m_Version; }
        }

        public string LSt_Nummer
        {
            get { return m_LSt_Nummer; }
        }

        public int Zust
        {
            get { return m_Zust; }
        }

        public string L_Meldung
        {
            get { return m_L_Meldung; }
        }

        public int LC_Zyklus
        {
            get { return m_LC_Zyklus; }
        }
    }
}
