using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ElveRo.Evvotor.Converter
{
    /// <summary>
    /// Class EvvoTor_Symbols.
    /// </summary>
    public class EvvoTor_Symbols
    {
        const string P1group = "P1.";
        private string BuESgroup = "EvvoTor_BACnet.";
        private readonly StreamWriter m_logFileStream;
        private readonly List<string> m_EvvotorSymbols = new List<string>();

        
        /// <summary>
        /// Initializes a new instance of the <see cref="EvvoTor_Symbols"/> class.
        /// </summary>
        /// <param name="pgVersion">PG version.</param>
        /// <param name="logFileStream">The log file stream.</param>
        public EvvoTor_Symbols(int pgVersion, StreamWriter logFileStream) 
        {
            m_logFileStream = logFileStream;
            m_EvvotorSymbols.Clear();
        }

        /// <summary>
        /// Reads the symbols.
        /// </summary>
        /// <param name="sqliteFileName">Name of the sqlite file.</param>
        /// <param name="symbolfilename">The symbolfilename.</param>
        /// <param name="isP1">if set to <c>true</c> [is p1].</param>
        public void readSymbols(string sqliteFileName, string symbolfilename, bool isP1) 
        {
            string filename = sqliteFileName;
            // The path is cut after the last directory separator so the symbol file is looked up
            // beside the database file.
            int i = filename.LastIndexOf(Path.DirectorySeparatorChar);
            if (i > 0)
            {
                filename = filename.Remove(i + 1);
            }
            filename += symbolfilename;

            int found = 0;
            bool bOk = true;
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(filename);
                String textLine;
                while ((textLine = sr.ReadLine()) != null)
                {
                    if (!isP1)
                    {
                        // Symbol lines are matched by prefix, so setBuESgroup must be called
                        // before this to affect the filter.
                        if (!textLine.StartsWith(BuESgroup))
                        {
                            continue; // skip non-EvvoTor symbols
                        }
                    }
                    else
                    {
                        if (!textLine.StartsWith(P1group))
                        {
                            continue; // skip non-P1 symbols
                        }
                    }
                    Console.WriteLine("Found " + textLine);
                    m_EvvotorSymbols.Add(textLine);
                    found++;
                }
            }
            catch (FileNotFoundException e)
            {
                bOk = false;
                // A missing symbol file is only a warning for P1 and an error otherwise; bOk
                // suppresses the extra no-symbols error.
                m_logFileStream.WriteLine(isP1 ? "Warning: {0}" : "Error: {0}",e.Message);
            }
            catch (Exception e)
            {
                m_logFileStream.WriteLine("Error: Can't read from <{0}> : {1}",
                    filename, e.Message);
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            if (found == 0)
            {
                if (bOk)
                {
                    m_logFileStream.WriteLine("Error: No EvvoTor symbols found in File: <{0}>", filename);
                }
            }
        }

        /// <summary>
        /// Gets the symbol.
        /// </summary>
        /// <param name="infoPkt">The information PKT.</param>
        /// <param name="isP1">if set to <c>true</c> [is p1].</param>
        /// <returns>System.String.</returns>
        public String getSymbol (EvvoTor_InformationsPunkt infoPkt, bool isP1)
        {
            string name;
            if (!isP1)
            {
                name = BuESgroup + "FBoxRef_" + infoPkt.IP_ID;
            }
            else
            {
                name = P1group + String.Format("ID_{0:D8}", infoPkt.IP_ID);
            }
            foreach (string str in m_EvvotorSymbols)
            {
                // The name matches only where no letter, digit or underscore follows it, so ID 1
                // does not match the symbol of ID 10.
                if (Regex.IsMatch(str, Regex.Escape(name) + @"(?!\w)"))
                {
                    return name;
                }
            }
            // For non-P1 lookups the data point name is tried after the ID.
            if (!isP1)
            {
                string nameN = BuESgroup + "FBoxRef_" + infoPkt.Name;
                foreach (string str in m_EvvotorSymbols)
                {
                    if (Regex.IsMatch(str, Regex.Escape(nameN) + @"(?!\w)"))
                    {
                        return nameN;
                    }
                }
                m_logFileStream.WriteLine("Error: Symbol <{0}> or <{1}> not found", name, nameN);
            }
            else
            {
                m_logFileStream.WriteLine("Error: Symbol <{0}> not found", name);
            }
            // An empty string signals that no symbol was found; the error is already logged.
            return "";
        }

        public void setBuESgroup(String str)
        {
            BuESgroup = str;
        }
}
}
