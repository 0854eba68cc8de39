using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using ElveRo.Evvotor.Converter;

namespace CalmeVo.Tests
{
    /// <summary>
    /// An EvvoTor project in a temp folder <c>Anl/</c>: the database Anl.db3 with its Anl.bue, the
    /// symbol files and, unless left out, the device file Anl.saia5pc that the project manager's
    /// stand-in looks for.
    /// </summary>
    sealed class TestProject : IDisposable
    {
        const string Schema =
            "CREATE TABLE IP (IP_ID INTEGER, Name TEXT, Prio INTEGER, Zust INTEGER, Typ INTEGER, PcdUse INTEGER, Wert REAL, Dim TEXT, Bez TEXT, Ort TEXT, NKomma INTEGER, WertAdr INTEGER, PrioAdr INTEGER, Intervall INTEGER, Delta REAL, Datum TEXT);" +
            "CREATE TABLE GW (GW_ID INTEGER, IP_ID INTEGER, Prio INTEGER, Stufe TEXT, Wert REAL, Zust INTEGER, Typ INTEGER, NKomma INTEGER, Quit INTEGER, Wiederholung INTEGER);" +
            "CREATE TABLE SubSys (SubSys_ID INTEGER, IP_Start INTEGER, IP_Ende INTEGER, Zust INTEGER, Typ INTEGER, Anzeige TEXT, Bez TEXT, Ort TEXT);" +
            "CREATE TABLE Ust (USt_ID INTEGER, Bez TEXT, Ort TEXT, Nummer TEXT, Version TEXT, LSt_Nummer TEXT, Zust INTEGER, L_Meldung TEXT, LC_Zyklus INTEGER);" +
            "CREATE TABLE SAIA_INFO (Version TEXT, Database TEXT, Project TEXT);" +
            "CREATE TABLE SAIA_FUPLA_INFO (REF TEXT, NAME TEXT, COMMENT TEXT, FILENAME TEXT, PAGE TEXT);";

        readonly string m_root;
        int m_gwId;

        public TestProject(bool device = true)
        {
            m_root = Path.Combine(Path.GetTempPath(), "calmevo-" + Guid.NewGuid().ToString("N"));
            Folder = Path.Combine(m_root, "Anl");
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Bue, "");
            if (device)
                File.WriteAllText(Path.Combine(Folder, "Anl.saia5pc"), "");
            Execute(Schema);
            Execute("INSERT INTO SAIA_INFO VALUES (?, ?, ?)", "2.1", "Anl.db3", "Anlage");
            Execute("INSERT INTO Ust VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)", 7, "Station", "Keller", "12", "3.0", "4", 0, "", 60);
            SubSys(1, 1, 99999, "Anlage");
        }

        public string Folder { get; }
        public string Database => Path.Combine(Folder, "Anl.db3");
        public string Bue => Path.Combine(Folder, "Anl.bue");

        public string PathOf(string name) => Path.Combine(Folder, name);

        /// <summary>An information point; with a symbol unless told otherwise.</summary>
        public TestProject Point(int id, string name, int typ, int pcdUse, string dim = "", string bez = "Punkt",
            int prio = 1, int intervall = 0, double delta = 0, bool symbol = true)
        {
            Execute("INSERT INTO IP VALUES (?, ?, ?, 0, ?, ?, 0, ?, ?, 'Ort', 1, 0, 0, ?, ?, '2024-01-01')",
                id, name, prio, typ, pcdUse, dim, bez, intervall, delta);
            if (symbol && id > EvvoTor.LIMIT_IPID_P1)
                File.AppendAllText(PathOf("P1_IP_Symbol.sy5"), string.Format("P1.ID_{0:D8}.Value PEQU R\n", id));
            else if (symbol)
                File.AppendAllText(PathOf("_Global.sy5"), string.Format("EvvoTor_BACnet.FBoxRef_{0} R 100\n", id));
            return this;
        }

        /// <summary>A limit (GW) of a point: Typ 1 &lt;, 2 &lt;=, 3 ==, 4 &gt;=, 5 &gt;.</summary>
        public TestProject Limit(int ipId, int typ, double wert, int prio)
        {
            Execute("INSERT INTO GW VALUES (?, ?, ?, '1', ?, 0, ?, 1, 0, 0)", ++m_gwId, ipId, prio, wert, typ);
            return this;
        }

        public TestProject SubSys(int id, int start, int end, string bez)
        {
            Execute("INSERT INTO SubSys VALUES (?, ?, ?, 0, 0, '', ?, 'Keller')", id, start, end, bez);
            return this;
        }

        public TestProject Fupla(string reference, string name, string comment)
        {
            Execute("INSERT INTO SAIA_FUPLA_INFO VALUES (?, ?, ?, 'Main.fup', '1')", reference, name, comment);
            return this;
        }

        public void Execute(string sql, params object[] values)
        {
            using (var connection = new SQLiteConnection("Data Source=" + Database))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (object value in values)
                        command.Parameters.AddWithValue(null, value);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Starts the program as its command line does, from the folder of CalmeVo.exe where the
        /// units file lies; the dialogs it opens are closed and kept in <see cref="Shown"/>.
        /// </summary>
        public int Run(params string[] args)
        {
            Directory.SetCurrentDirectory(Path.GetDirectoryName(typeof(Program).Assembly.Location));
            int result = 0;
            Shown = Dialogs.Close(() => result = Program.Main(args));
            return result;
        }

        public List<string> Shown { get; private set; }

        public string Log => File.ReadAllText(PathOf("ElveRo.Evvotor.Converter.log"));

        /// <summary>The sections of Anl_BACnet.bnt, each with its "key = value" lines.</summary>
        public Dictionary<string, Dictionary<string, string>> Bnt()
        {
            var sections = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> section = null;
            foreach (string line in File.ReadAllLines(PathOf("Anl_BACnet.bnt")).Where(l => l.Length > 0))
            {
                if (line.StartsWith("["))
                    sections.Add(line.Trim('[', ']'), section = new Dictionary<string, string>());
                else
                {
                    int split = line.IndexOf(" = ");
                    section.Add(line.Substring(0, split), line.Substring(split + 3));
                }
            }
            return sections;
        }

        public void Dispose()
        {
            Directory.Delete(m_root, true);
        }
    }
}
