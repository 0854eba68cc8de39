/*
 * Loads message rows from the Meldungen table of an SQLite database file: all of them, those for
 * one IP_ID, or those for one IP_ID and GW_ID pair. Each constructor opens the file, queries,
 * closes the file in a finally block and passes the rows to init. init converts each row by column
 * position into an EvvoTor_Meldungen. Query failures leave the list empty and store the exception
 * text in ErrorMessage; errors opening the file are not caught here.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Klasse zum Zugriff auf die EvvoTor-Meldungen
    /// </summary>
    public class EvvoTor_MeldungenCollection : IEnumerable<EvvoTor_Meldungen>
    {
        /// <summary>
        /// Liste der EvvoTor-Meldungen
        /// </summary>
        private List<EvvoTor_Meldungen> m_MeldungenList;

        /// <summary>
        /// Fehlermeldung
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Alle Messages
        /// </summary>
        internal EvvoTor_MeldungenCollection(string dbFileName)
        {
            // EvvoTor-Datenbank öffnen
            myDb myDb = new myDb(dbFileName);

            // Stays null only when the query throws, and init then builds an empty list.
            List<string[]> Q = null;
            // Opening sits outside the try, so a missing file raises from the constructor and
            // ErrorMessage stays null.
            myDb.Open();
            try
            {
                // Abfrage
                Q = myDb.Query("SELECT * FROM Meldungen");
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
        /// Messages by IP_ID
        /// </summary>
        internal EvvoTor_MeldungenCollection(string dbFileName, int IP_ID)
        {
            // EvvoTor-Datenbank öffnen
            myDb myDb = new myDb(dbFileName);

            List<string[]> Q = null;
            myDb.Open();
            // IP_ID is converted to text and bound to the single placeholder, so ID 7 runs the
            // query with the value "7".
            try
            {
                // Abfrage
                Q = myDb.Query("SELECT * FROM Meldungen WHERE IP_ID = ?", new string[] { IP_ID.ToString() });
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
        /// Messages by IP_ID and GW_ID
        /// </summary>
        internal EvvoTor_MeldungenCollection(string dbFileName, int IP_ID, int GW_ID)
        {
            // EvvoTor-Datenbank öffnen
            myDb myDb = new myDb(dbFileName);

            List<string[]> Q = null;
            myDb.Open();
            // The two values bind to the placeholders in order, IP_ID first and GW_ID second.
            try
            {
                // Abfrage
                Q = myDb.Query("SELECT * FROM Meldungen WHERE IP_ID = ? AND GW_ID = ?",
                    new string[] { IP_ID.ToString(), GW_ID.ToString() });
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
        /// Fehlermeldung
        /// </summary>
        public string ErrorMessage
        {
            // Set only when the query throws; after a successful load it is null.
            get { return m_errorMessage; }
        }

        /// <summary>
        /// Meldung mit Index
        /// </summary>
        public EvvoTor_Meldungen this[int index]
        {
            get
            {
                // Out-of-range indices throw IndexOutOfRangeException, and on an empty collection
                // every index does.
                if (index < 0 || index >= m_MeldungenList.Count)
                    throw new IndexOutOfRangeException();
                return m_MeldungenList[index];
            }
        }

        /// <summary>
        /// Anzahl der Meldungen
        /// </summary>
        public int Count
        {
            get { return m_MeldungenList.Count; }
        }

        /// <summary>
        /// Initialisieren
        /// </summary>
        /// <param name="Q"></param>
        private void init(List<string[]> Q)
        {
            m_MeldungenList = new List<EvvoTor_Meldungen>();
            // When the query failed and no rows came back, Count is 0 rather than an exception.
            if (Q == null)
                return;

            // Meldungen aus Abfrage übernehmen
            foreach (string[] item in Q)
            {
                // Eine Meldung
                EvvoTor_Meldungen meldung = new EvvoTor_Meldungen(
                    Convert.ToInt32(item[0]),
                    Convert.ToInt32(item[1]),
                    Convert.ToInt32(item[2]),
                    Convert.ToInt32(item[3]),
                    item[4],
                    Convert.ToInt32(item[5]),
                    Convert.ToInt32(item[6]),                    
                    Convert.ToInt32(item[7]),
                    Convert.ToDouble(item[8]),
                    Convert.ToDouble(item[9]),
                    item[10]);
                // Columns map by position: 0 to 3 and 5 to 7 become integers, 8 and 9 become
                // doubles, and 4 and 10 stay strings. Every row needs at least eleven columns, or
                // the indexing throws.
                this.m_MeldungenList.Add(meldung);
            }
        }
        #region IEnumerable<EvvoTor_Meldungen> Member

        public IEnumerator<EvvoTor_Meldungen> GetEnumerator()
        {
            // Enumeration runs over the same list that init filled.
            return m_MeldungenList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Member

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
