/*
 * Wraps one SQLite connection for a database file. Open connects, Query runs a statement with
 * optional positional parameters and returns every row as an array of strings, and Close releases
 * the connection. Query relies on Open having succeeded and returns null otherwise.
 */
using System;
using System.Collections.Generic;

using System.Data.SQLite;

namespace ElveRo.Evvotor.Converter
{
    class myDb
    {
        string m_fileName;

        /// <summary>
        /// Verbindung 
        /// </summary>
        private SQLiteConnection m_db;

        public myDb(string fileName)
        {
            this.m_fileName = fileName;
        }

        #region Open/Close

        public void Open()
        {
            SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
            cs.DataSource = m_fileName;
            // With FailIfMissing set, a nonexistent file raises an exception instead of creating
            // an empty database.
            cs.FailIfMissing = true;
            try
            {
                // Mit Datenbank verbinden
                m_db = new SQLiteConnection(cs.ToString());
                m_db.Open();
            }
            catch (SQLiteException)
            {
                throw;
            }
        }

        public void Close()
        {
            if (m_db != null)
            {
                m_db.Close();
                // Clearing the field makes a second Close harmless and makes later Query calls
                // return null.
                m_db = null;
            }
        }

        #endregion

        #region Query

        public List<string[]> Query(string query)
        {
            return Query(query, null);
        }

        public List<string[]> Query(string query, string[] queryParameters)
        {
            List<string[]> rows = new List<string[]>();

            // Keine Datenbank
            if (m_db == null)
                return null;

            // Abfrage erstellen
            SQLiteCommand cmd = m_db.CreateCommand();
            // Each parameter is added without a name, so the values bind to the ? placeholders in
            // the order given.
            cmd.CommandText = query;

            // Parameter zur Abfrage
            if (queryParameters != null)
                foreach (string parm in queryParameters)
                    cmd.Parameters.AddWithValue(null, parm);

            // Reader
            using (cmd)
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                // Liste der Ergebniszeilen
                while (reader.Read())
                {
                    // Eine Zeile holen
                    object[] row = new object[reader.FieldCount];
                    string[] s_row = new string[reader.FieldCount];

                    // Ungültige Zeile überspringen
                    try
                    {
                        reader.GetValues(row);
                    }
                    catch (Exception)
                    {
                        // A row whose values cannot be read is dropped, and reading continues with
                        // the next row.
                        continue;
                    }

                    // Anhängen
                    int idx = 0;
                    foreach (object item in row)
                    {
                        // Each value becomes its ToString form, so a database NULL, which arrives
                        // as DBNull, becomes an empty string.
                        s_row[idx++] = item.ToString();
                    }
                    rows.Add(s_row);
                }
                return rows;
            }
        }

        #endregion
    }
}
