using System;
using System.Collections.Generic;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Klasse zum Zugriff auf die EvvoTor-IP_Punkte
    /// </summary>
    public class EvvoTor_InformationsPunktCollection : IEnumerable<EvvoTor_InformationsPunkt>
    {
        /// <summary>
        /// Liste der EvvoTor-Informationspunkte
        /// </summary>
        private List<EvvoTor_InformationsPunkt> m_InformationsPunktList;

        /// <summary>
        /// Fehlermeldung
        /// </summary>
        private string m_errorMessage;

        /// <summary>
        /// Alle Punkte
        /// </summary>
        internal EvvoTor_InformationsPunktCollection(string dbFileName)
        {
            // EvvoTor-Datenbank öffnen
            myDb myDb = new myDb(dbFileName);

            // Same error handling as the other collections: a failed query gives an empty list and
            // sets ErrorMessage.
            List<string[]> Q = null;
            myDb.Open();
            try
            {
                // Abfrage
                Q = myDb.Query("SELECT * FROM IP");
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
        /// Punkte von/bis
        /// </summary>
        internal EvvoTor_InformationsPunktCollection(string dbFileName, int fromIp, int toIp)
        {
            // EvvoTor-Datenbank öffnen
            myDb myDb = new myDb(dbFileName);

            List<string[]> Q = null;
            myDb.Open();
            try
            {
                // Abfrage
                Q = myDb.Query("SELECT * FROM IP WHERE IP_ID >= ? AND IP_ID <= ?",
                    new string[] { fromIp.ToString(), toIp.ToString() });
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
            get { return m_errorMessage; }
        }

        /// <summary>
        /// Anzahl der Messpunkte
        /// </summary>
        public int Count
        {
            get { return m_InformationsPunktList.Count; }
        }

        /// <summary>
        /// Messpunkt mit Index
        /// </summary>
        public EvvoTor_InformationsPunkt this[int index]
        {
            get
            {
                if (index < 0 || index >= m_InformationsPunktList.Count)
                    throw new IndexOutOfRangeException();
                return m_InformationsPunktList[index];
            }
        }

        /// <summary>
        /// Messpunkt mit ID
        /// </summary>
        public EvvoTor_InformationsPunkt FindId(int id)
        {
            // Linear search that returns the first match, or null. With duplicate IDs, later
            // entries are never found.
            foreach (EvvoTor_InformationsPunkt item in m_InformationsPunktList)
                if (item.IP_ID == id)
                    return item;
            return null;
        }

        /// <summary>
        /// Messpunkt mit Name
        /// </summary>
        public EvvoTor_InformationsPunkt FindName(string name)
        {
            foreach (EvvoTor_InformationsPunkt item in m_InformationsPunktList)
                if (item.Name.CompareTo(name) == 0)
                    return item;
            return null;
        }

        /// <summary>
        /// Initialisieren
        /// </summary>
        /// <param name="Q"></param>
        private void init(List<string[]> Q)
        {
            m_InformationsPunktList = new List<EvvoTor_InformationsPunkt>();
            if (Q == null)
                return;

            // Punkte aus Abfrage übernehmen
            foreach (string[] item in Q)
            {
                // Ein Messpunkt
                EvvoTor_InformationsPunkt ip = new EvvoTor_InformationsPunkt(
                    Convert.ToInt32(item[0]), // IP_ID
                    item[1], // Name
                    Convert.ToInt32(item[2]), // Prio
                    Convert.ToInt32(item[3]), // Zust
                    Convert.ToInt32(item[4]), // Typ
                    Convert.ToInt32(item[5]), // PcdUse
                    Convert.ToDouble(item[6]), // Wert
                    item[7], // Dim
                    item[8], // Bez
                    item[9], // Ort
                    Convert.ToInt32(item[10]), // NKomma
                    Convert.ToInt32(item[11]), // WertAdr
                    Convert.ToInt32(item[12]), // PrioAdr
                    Convert.ToInt32(item[13]), // Intervall
                    Convert.ToDouble(item[14]), // Delta
                    item[15] // Datum
                    );
                m_InformationsPunktList.Add(ip);
            }
        }
        #region IEnumerable<EvvoTor_InformationsPunkt> Member

        public IEnumerator<EvvoTor_InformationsPunkt> GetEnumerator()
        {
            return m_InformationsPunktList.GetEnumerator();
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
    /// Klasse zum Zugriff auf die EvvoTor-IP_Punkte
    /// </summary>
    public class EvvoTor_InformationsPunkt : EvvoTor
    {
        /// <summary>
        /// IP_ID Index in IP_Punkt_Tabelle
        /// </summary>
        private int m_IP_ID;

        /// <summary>
        /// Name
        /// </summary>
        private string m_Name;

        /// <summary>
        /// The priority of the group to which the point belong (1 to 12)
        /// </summary>
        private int m_Prio;

        /// <summary>
        /// Zustand
        /// </summary>
        private int m_Zust;

        /// <summary>
        /// Part of the address in the PCD (see also Chapter 6.5) 0..5
        /// </summary>
        private int m_Typ;

        /// <summary>
        /// weitere Adresse von Integer etc… (GZ im Feld): - 0 kein Feld oder Merker - 1 Merker/AM PCD3 - 2 Merker/AM PCD7 - 3 PCD Feld
        /// </summary>
        private int m_PcdUse;

        /// <summary>
        /// Messwert
        /// </summary>
        private double m_Wert;

        /// <summary>
        /// Einheit
        /// </summary>
        private string m_Dim;

        /// <summary>
        /// Bezeichnung
        /// </summary>
        private string m_Bez;

        /// <summary>
        /// Ort
        /// </summary>
        private string m_Ort;

        /// <summary>
        /// Nachkommastellen
        /// </summary>
        private int m_NKomma;

        /// <summary>
        /// Points to the column in PCD memory which contains the point value (values are stored using a floating point format using 2 memory locations (points))
        /// </summary>
        private int m_WertAdr;

        /// <summary>
        /// Points to the column in PCD memory which contains the point priority value (PriorityAddr = 0 if not used)
        /// </summary>
        private int m_PrioAdr;

        /// <summary>
        /// Punktintervall
        /// </summary>
        private int m_Intervall;

        /// <summary>
        /// Deltawert
        /// </summary>
        private double m_Delta;

        /// <summary>
        /// Datum
        /// </summary>
        private string m_Datum;

        public EvvoTor_InformationsPunkt(int IP_ID, string Name, int Prio, int Zust, int Typ, int PcdUse, double Wert,
            string Dim, string Bez, string Ort, int NKomma, int WertAdr, int PrioAdr, int Intervall,
            double Delta, string Datum)
        {
            this.m_IP_ID = IP_ID;
            this.m_Name = Name;
            this.m_Prio = Prio;
            this.m_Zust = Zust;	
            this.m_Typ = Typ;	
            this.m_PcdUse = PcdUse;
            this.m_Wert = Wert;
            this.m_Dim = Dim;
            this.m_Bez = Bez;
            this.m_Ort = Ort;
            this.m_NKomma = NKomma;
            this.m_WertAdr = WertAdr;
            this.m_PrioAdr = PrioAdr;
            this.m_Intervall = Intervall;
            this.m_Delta = Delta;
            this.m_Datum = Datum;
        }

        public int IP_ID  { get { return m_IP_ID; } }
        /// <summary>
        /// Name and Bez can be changed inside the assembly, so later lookups by name see the
        /// replaced value.
        /// </summary>
        public string Name { get { return m_Name; } internal set { m_Name = value; } }
        public int Prio  { get { return m_Prio; } }
        public int Zust  { get { return m_Zust; } }
        public int Typ  { get { return m_Typ; } }
        /// <summary>
        /// PcdUse has a public setter, unlike the other fields, so any caller can change it after
        /// loading.
        /// </summary>
        public int PcdUse  { get { return m_PcdUse; } set { m_PcdUse = value; } }
        public double Wert  { get { return m_Wert; } }
        public string Dim  { get { return m_Dim; } }
        public string Bez  { get { return m_Bez; } internal set { m_Bez = value; } }
        public string Ort  { get { return m_Ort; } }
        public int NKomma  { get { return m_NKomma; } }
        public int WertAdr  { get { return m_WertAdr; } }
        public int PrioAdr  { get { return m_PrioAdr; } }
        public int Intervall  { get { return m_Intervall; } }
        public double Delta  { get { return m_Delta; } }
        public string Datum  { get { return m_Datum; } }
    }

}
