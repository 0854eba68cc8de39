/*
 * Generates an assembler symbol file and a source table file for P1 information points from an
 * EvvoTor SQLite file, and writes them with a log into that file's directory. Generate drives the
 * sequence: it loads subsystems and the points whose type lies in the P1 range, and returns 0 if
 * there are no points. Otherwise it reads comments from the previous symbol file, writes both
 * outputs, registers the files with SPM when the matching .bue file belongs to a device, and
 * returns 1. Comments must be read before the symbol file is rewritten, because writing it uses
 * FileMode.Create and discards its contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ElveRo.Evvotor.Converter.Utils;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// P1 handling
    /// </summary>
    public class EvvotorP1
    {
        private readonly string m_filename;
        private readonly StreamWriter m_logFileStream;
        private readonly string m_symbolFile;
        private readonly string m_sourceFile;
        private readonly string m_logFile;
        private readonly string m_directory;
        /// <summary>
        /// Keyed by IP_ID, so generated symbols and table rows come out in ascending ID order.
        /// </summary>
        private SortedList<Int32, EvvoTor_InformationsPunkt> m_ipList;
        /// <summary>
        /// Keyed by SubSys_ID; both generators walk it in ascending order.
        /// </summary>
        private SortedList<Int32, EvvoTor_SubSys> m_subsys;
        /// <summary>
        /// Comments read back from the previous symbol file, keyed by IP_ID for value symbols and
        /// by SubSys_ID for subsystem state symbols.
        /// </summary>
        private SortedDictionary<Int32, String> m_commentsValue;
        private SortedDictionary<Int32, String> m_commentsSubSys;

        /// <summary>
        /// Constructor, get filename of EvvoTor source, open log file, set names of symbol and source file
        /// </summary>
        /// <param name="filename">Filename of EvvoTor source file</param>
        public EvvotorP1(string filename, int pgVer)
        {
            m_filename = filename;
            m_directory = Path.GetDirectoryName(filename);
            if (String.IsNullOrEmpty (m_directory))
            {
                m_directory = ".";  // if only a file name without path, use the current directory
            }
            m_logFile = Path.Combine(m_directory, "ElveRo.Evvotor.P1Converter.log");
            // FileMode.Create empties any earlier log, and FileShare.Read lets other programs read
            // it while this run writes.
            m_logFileStream = new StreamWriter(File.Open(m_logFile, FileMode.Create, FileAccess.Write, FileShare.Read), Encoding.Default);
            // Both outputs sit beside the source file under fixed names, so each run overwrites
            // those of the previous run.
            m_symbolFile= Path.Combine(m_directory, "P1_IP_Symbol.sy5");
            m_sourceFile= Path.Combine(m_directory, "P1_IP_Table.src");
            m_logFileStream.WriteLine("EvvoTor P1 importer Start " + DateTime.Now.ToString(CultureInfo.InvariantCulture) + "\n");
        }

        /// <summary>
        /// Get full qualified name of log file
        /// </summary>
        public string LogFile { get
        {
            return m_logFile;
        }}

        /// <summary>
        /// write P1 source file
        /// </summary>
        public int Generate()
        {
            GetIps();
            GetSubsys();
            // With no points, the run ends with 0 before any output file is written; an empty
            // subsystem list is not checked here.
            if (m_ipList == null || m_ipList.Count == 0)
            {
                m_logFileStream.WriteLine("Error: No ip found in {0}", m_filename);
                m_logFileStream.Close();
                return 0;
            }
            GetExistingComments();
            GenSymbolFile();
            GenSourceFile();

            // Only the extension is replaced, so the project check looks for the .bue file of the
            // same name in the same directory.
            var buesdesc = Path.ChangeExtension(m_filename, "bue");
            if (SPM.IsFilePartOfDevice(buesdesc))
            {
                if (!SPM.AddFile(m_sourceFile, true, false))
                {
                    m_logFileStream.WriteLine("Error: Cannot add <{0}> to project", m_sourceFile);
                }
                if (!SPM.AddFile(m_symbolFile, true, true))
                {
                    m_logFileStream.WriteLine("Error: Cannot add <{0}> to project", m_symbolFile);
                }
                if (!SPM.AddFile(m_logFile, false, false))
                {
                    m_logFileStream.WriteLine("Error: Cannot add <{0}> to project", m_logFile);
                }
            }
            else
            {
                m_logFileStream.WriteLine("Error: <{0}> is not part of the project or SPM is not running", buesdesc);
            }
            // The log is closed here and on the early return, so each instance runs Generate once.
            m_logFileStream.Close();
            return 1;
        }

        private void GetSubsys()
        {
            m_subsys = new SortedList<Int32, EvvoTor_SubSys>();
            var ssl = new EvvoTor_SubSysCollection(m_filename);
            foreach (EvvoTor_SubSys ss in ssl)
            {
                // Add throws on a repeated SubSys_ID, so each ID must come from the collection
                // only once.
                m_subsys.Add(ss.SubSys_ID, ss);
            }
        }

        private void GetIps()
        {
            m_ipList = new SortedList<Int32,EvvoTor_InformationsPunkt>();
            var ssl = new EvvoTor_SubSysCollection (m_filename, false);
            foreach (EvvoTor_SubSys ss in ssl)
            {
                ss.Dump(m_logFileStream,0);
                var ipl = new EvvoTor_InformationsPunktCollection(m_filename, ss.IP_Start, ss.IP_Ende);
                foreach (EvvoTor_InformationsPunkt ip in ipl)
                {
                    // Types outside the inclusive range from TYP_P1_ANALOG_IMP to TYP_P1_COUNTER
                    // are logged and left out of every generated file.
                    if (ip.Typ >= EvvoTor.TYP_P1_ANALOG_IMP && ip.Typ <= EvvoTor.TYP_P1_COUNTER)
                    {
                        m_ipList.Add(ip.IP_ID, ip);
                        ip.Dump(m_logFileStream, 1);
                    }
                    else
                    {
                        m_logFileStream.WriteLine("Error: Invalid IP type ({0}) for IPID={1}", ip.Typ, ip.IP_ID);
                    }
                }
            }
        }

        private void GenSymbolFile()
        {
            var stream = File.Open(m_symbolFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            TextWriter tw = new StreamWriter(stream, Encoding.Default);

            tw.WriteLine(";File {0}", m_symbolFile);

            // Two blocks are built side by side and written one after the other: EXTN declarations
            // for the included case, and PEQU definitions for the assembled and linked case.
            var defines = new StringBuilder("$IFINC\t;if $included\n");
            var externs = new StringBuilder("$IFNINC\t;if assembled and linked\n");
            foreach (KeyValuePair<int, EvvoTor_InformationsPunkt> kvp in m_ipList)
            {
                // Type letter of the value symbol: R by default, F for the digital input and
                // output types, C for counters.
                var st = "R";
                switch (kvp.Value.Typ)
                {
                    case EvvoTor.TYP_P1_DIGITAL_IMP: case EvvoTor.TYP_P1_DIGITAL_OUT:
                        st = "F";
                        break;
                    case EvvoTor.TYP_P1_COUNTER:
                        st = "C";
                        break;
                }
                // IDs are zero-padded to eight digits, so IP_ID 42 gives P1.ID_00000042.Value.
                defines.AppendFormat("EXTN P1.ID_{0:D8}.Value {1}\n", kvp.Value.IP_ID, st);
                defines.AppendFormat("EXTN P1.ID_{0:D8}.State R\n", kvp.Value.IP_ID);
                defines.AppendFormat("EXTN P1.ID_{0:D8}.StatusFlags F\n", kvp.Value.IP_ID);
                String sComment = "";
                // A comment read back from the previous file wins over the database Bez text, so
                // edits made in the symbol file survive regeneration; if neither is present, the
                // gap is logged.
                if (m_commentsValue.ContainsKey(kvp.Value.IP_ID))
                {
                    sComment = "\t;" + m_commentsValue[kvp.Value.IP_ID];
                }
                else if (kvp.Value.Bez != string.Empty)
                {
                    sComment = "\t;" + kvp.Value.Bez;
                }
                else
                {
                    m_logFileStream.WriteLine("Error: IP {0} has no comment", kvp.Value.IP_ID);
                }
                // Only this value line carries the point's own comment after ';', which is the
                // form GetExistingComments reads back; the State and StatusFlags lines get fixed
                // comments.
                externs.AppendFormat("P1.ID_{0:D8}.Value PEQU {1}{2}\n", kvp.Value.IP_ID, st, sComment);
                externs.AppendFormat("P1.ID_{0:D8}.State PEQU R := 0\t;Reliability\n", kvp.Value.IP_ID);
                externs.AppendFormat("P1.ID_{0:D8}.StatusFlags PEQU F[4]\t;Status Flags\n", kvp.Value.IP_ID);
            }
            foreach (KeyValuePair<int, EvvoTor_SubSys> kvp in m_subsys)
            {
                defines.AppendFormat("EXTN P1.SubSysState_{0:D8}\n", kvp.Value.SubSys_ID);
                String sComment = "";
                if (m_commentsSubSys.ContainsKey(kvp.Value.SubSys_ID))
                {
                    sComment = "\t;" + m_commentsSubSys[kvp.Value.SubSys_ID];
                }
                else if (kvp.Value.Bez != string.Empty)
                {
                    sComment = "\t;" + kvp.Value.Bez;
                }
                else
                {
                    m_logFileStream.WriteLine("Error: IP {0} has no comment", kvp.Value.SubSys_ID);
                }
                // Each subsystem state symbol starts at 1, while the State symbols of the points
                // start at 0.
                externs.AppendFormat("P1.SubSysState_{0:D8} PEQU R := 1{1}\n", kvp.Value.SubSys_ID, sComment);
            }
            // The table symbols are only declared here; their PEQU definitions are written into
            // the source file by GenSourceFile.
            defines.AppendLine("\nEXTN P1.ID_Table DB\t;P1 ID table DB number(IP_ID, type, symbol-value, symbol-state, symbol-statusflags, 5-reserved)");
            defines.AppendLine("EXTN P1.ID_Table_Size\t;number of IDs in the table\n");
            defines.AppendLine("EXTN P1.ID_SubSysTable DB\t;P1 SubSys table DB number (SubSys_ID, IP_Start, IP_Ende, Status)");
            defines.AppendLine("EXTN P1.ID_SubSys_Size\t;number of SubSys_ID in the table");
            defines.AppendLine("$ENDIF");
            externs.AppendLine("$ENDIF");

            tw.Write(defines.ToString());
            tw.Write(externs.ToString());
            
            tw.Close();
        }

        private void GenSourceFile() 
        {
            var stream = File.Open(m_sourceFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            TextWriter tw = new StreamWriter(stream, Encoding.Default);
            
            tw.WriteLine(";File {0}", m_sourceFile);

            // The subsystem table holds four entries per row, so 3 subsystems give
            // P1.ID_SubSys_Size PEQU 3 and DB P1.ID_SubSysTable [3*4]; this Write leaves the DB
            // line open for the first row.
            tw.Write("P1.ID_SubSysTable PEQU RAM DB\t;P1 SubSys table DB number (SubSys_ID, IP_Start, IP_Ende, State)\n" +
                     string.Format("P1.ID_SubSys_Size PEQU {0}\t;number of SubSys_ID in the table\nDB P1.ID_SubSysTable [{0}*4] ",m_subsys.Count));
            var ssb = new StringBuilder();
            foreach (KeyValuePair<int, EvvoTor_SubSys> kvp in m_subsys)
            {
                // Each row is the subsystem ID, the first and last IP IDs, and its state symbol,
                // with the numbers padded to eight digits.
                ssb.AppendFormat("               {0:D8}, {1:D8}, {2:D8}, {3},\n",
                    kvp.Value.SubSys_ID, kvp.Value.IP_Start, kvp.Value.IP_Ende, String.Format("P1.SubSysState_{0:D8}", kvp.Value.SubSys_ID));
            }
            // Removes the 15-space indent of the first row so that it continues the DB line, while
            // later rows keep it as continuation indent.
            ssb.Remove(0, 15);
            // Removes the comma before the final newline, so the list ends like 00000003,
            // 00000010, 00000020, P1.SubSysState_00000003 with no trailing separator.
            ssb.Remove(ssb.Length - 2, 1);
            tw.WriteLine(ssb.ToString());

            tw.Write("P1.ID_Table PEQU RAM DB\t;P1 ID table DB number (IP_ID, type, symbol-value, symbol-state, symbol-statusflags, 5-reserved)\n" +
                String.Format("P1.ID_Table_Size PEQU {0}\t;number of IDs in the table\nDB P1.ID_Table [{0}*10] ", m_ipList.Count));
            ssb = new StringBuilder();
            foreach (KeyValuePair<int, EvvoTor_InformationsPunkt> kvp in m_ipList)
            {
                // Ten entries per point: the ID, its type taken from the value symbol by @NTYPE,
                // the three symbols and five zeros, matching the [n*10] size written above.
                ssb.AppendFormat("               {0:D8}, @NTYPE(P1.ID_{0:D8}.Value), P1.ID_{0:D8}.Value, P1.ID_{0:D8}.State, P1.ID_{0:D8}.StatusFlags, 0, 0, 0, 0, 0,\n",
                                kvp.Value.IP_ID);
            }
            // The same trimming as for the subsystem table: no indent before the first row and no
            // comma after the last.
            ssb.Remove(0, 15);
            ssb.Remove(ssb.Length - 2, 1);
            tw.Write(ssb.ToString());
            tw.Close();
        }

        private void GetExistingComments()
        {
            // Captures the eight-digit ID of value symbols and of subsystem state symbols; State
            // and StatusFlags lines do not match because they lack .Value.
            var regexValue = new Regex("P1.ID_([0-9]{8})\\.Value");
            var regexSubSys = new Regex("P1.SubSysState_([0-9]{8})");
            m_commentsValue = new SortedDictionary<int, string>();
            m_commentsSubSys = new SortedDictionary<int, string>();
            FileStream stream;
            try
            {
                stream = File.Open(m_symbolFile, FileMode.Open, FileAccess.Read);
            }
            catch (FileNotFoundException)
            {
                // A missing previous symbol file, as on a first run, leaves both comment maps
                // empty.
                return;
            }
            TextReader tr = new StreamReader(stream, Encoding.Default);
            try
            {
                String str;
                while ((str = tr.ReadLine()) != null)
                {
                    str = str.TrimStart();
                    // Lines without ';' carry no comment; this also skips the EXTN lines, which
                    // are written without one.
                    int comment = str.IndexOf(';');
                    if (comment == -1)
                    {
                        continue;
                    }
                    // Each line is tried as a value symbol first and then as a subsystem state
                    // symbol, and the map it fills follows the pattern that matched.
                    SortedDictionary<int, String> dict = m_commentsValue;
                    Match m = regexValue.Match(str);
                    if (!m.Success || m.Groups.Count != 2)
                    {
                        dict = m_commentsSubSys;
                        m = regexSubSys.Match(str);
                        if (!m.Success || m.Groups.Count != 2)
                        {
                            continue;
                        }
                    }
                    string strId = m.Groups[1].Value;
                    // Everything after the first ';' is kept as it is. For example,
                    // P1.ID_00000042.Value PEQU R, a tab and ;Pump 2 stores Pump 2 for ID 42,
                    // which GenSymbolFile writes back after a tab and ';'.
                    string strComment = str.Substring(comment + 1);
                    Int32 id;
                    try
                    {
                        id = Convert.ToInt32(strId);
                    }
                    catch (FormatException)
                    {
                        m_logFileStream.WriteLine("Invalid symbol name {0}", strId);
                        continue;
                    }
                    // Add throws ArgumentException if an ID appears on two commented lines of the
                    // same kind; the finally block still closes the reader.
                    dict.Add(id, strComment);
                }
            }
            finally
            {
                tr.Close();
            }
        }
    }
}
