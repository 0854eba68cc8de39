/*
 * Builds a lookup from the dimension strings found in the source data to BACnet unit names and
 * their present-value limits. The table is read once, in the constructor, from
 * ElveRo.Evvotor.Units.def in the working directory. In that file a bracketed line starts a unit,
 * max= and min= lines set its limits, and every other line adds one dimension string to it. A
 * built-in no-units entry is placed first and is never removed, so findBACnetUnitsFromEvvotorDim
 * can fall back to it when no entry holds the requested string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ElveRo.Evvotor.Converter
{
    class BACnetObjectUtilsUnits
    {
        /// <summary>
        /// Units in file order after the built-in entry; lookups scan front to back, so an earlier
        /// section wins when two sections share a dimension string.
        /// </summary>
        private readonly List<BACnetObjectUtilsUnitStrings> m_Units;
        /// <summary>
        /// Matches the empty string and a single space, and because it sits first in m_Units those
        /// dimensions resolve here even if a file section lists them too.
        /// </summary>
        private readonly BACnetObjectUtilsUnitStrings UnitNo;
        private readonly char[] commentMarkers = new char[] { '#', ';' };
        private readonly char[] quotationmarks = new char[] { '\"' };
        private readonly StreamWriter m_log;
        private string unitsFileName = "";

        public BACnetObjectUtilsUnits(StreamWriter mLogFileStream)
        {
            m_log = mLogFileStream;
            
            m_Units = new List<BACnetObjectUtilsUnitStrings>();
            UnitNo = new BACnetObjectUtilsUnitStrings("no-units", "9999999.9", "-9999999.9");
            UnitNo.add("");
            UnitNo.add(" ");
            m_Units.Add(UnitNo);
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(@".\ElveRo.Evvotor.Units.def", Encoding.UTF8);
                // Used only for the heading Dump prints; it stays empty when opening the file
                // fails.
                unitsFileName = ((FileStream) sr.BaseStream).Name;
                BACnetObjectUtilsUnitStrings strings = null, keepstrings = null;
                String line;
                int index;
                while ((line = sr.ReadLine()) != null)
                {
                    line = line.TrimStart();
                    // Everything from the first # or ; onward is dropped, even inside quotes, so
                    // "m/s" ; speed becomes "m/s".
                    index = line.IndexOfAny(commentMarkers);
                    if (index != -1)
                    {
                        line = line.Substring(0, index);
                    }
                    line = line.TrimEnd();
                    if (line.Length == 0)
                    {
                        continue; // nothing to do, next line
                    }
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        var lineT = line.Substring(1, line.Length - 2).Trim();
                        strings = new BACnetObjectUtilsUnitStrings(lineT);
                        // The previous section is dropped if no dimension string followed it, so a
                        // unit with only max and min lines never reaches the lookup; keepstrings
                        // starts null, so the built-in entry is never removed here.
                        if (keepstrings != null && keepstrings.EvvotorDimStrings.Count == 0)
                        {
                            m_Units.Remove(keepstrings);
                        }
                        m_Units.Add(strings);
                        keepstrings = strings;
                        continue;
                    }
                    if (strings == null)
                    {
                        continue;
                    }
                    // A line starting with max or min and holding an equals sign sets that section's
                    // limit; one without it, such as min for minutes, is a dimension string.
                    if (line.StartsWith("max", StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                    {
                        // Splitting into at most two parts keeps any later '=' in the value; max =
                        // "100.0" yields 100.0 after spaces and quotes are trimmed.
                        string[] temp = line.Split(new char[] { '=' }, 2);
                        strings.BACnetMaxPresValue = temp[1].Trim().Trim(quotationmarks);
                        continue;
                    }
                    if (line.StartsWith("min", StringComparison.OrdinalIgnoreCase) && line.Contains("="))
                    {
                        string[] temp = line.Split(new char[] { '=' }, 2);
                        strings.BACnetMinPresValue = temp[1].Trim().Trim(quotationmarks);
                        continue;
                    }
                    // Only quote characters at the ends are stripped, so spaces inside the quotes
                    // stay part of the string.
                    strings.add(line.Trim(quotationmarks));
                }
                // remove last entry, if it has no strings
                if (keepstrings != null && keepstrings.EvvotorDimStrings.Count == 0)
                {
                    m_Units.Remove(keepstrings);
                }
            }
            catch (Exception e)
            {
                // A read failure is only logged; sections parsed before it stay in m_Units, so
                // lookups still work against a partial table or just the no-units entry.
                if (m_log != null)
                {
                    m_log.WriteLine("Error: Can't read from PG5 Unit definition File: <{0}>", @"ElveRo.Evvotor.Units.def");
                    m_log.WriteLine("Error: {0}", e.Message);
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Returns the first entry in list order whose strings match dim; on a miss it logs a
        /// warning and returns the no-units entry rather than null.
        /// </summary>
        public BACnetObjectUtilsUnitStrings findBACnetUnitsFromEvvotorDim(string dim)
        {
            // search BACnet Unit with Evvotor Dim
            foreach (BACnetObjectUtilsUnitStrings s in m_Units)
            {
                if (s.hasEvvotorDim(dim))
                {
                    return s;
                }
            }
            if (m_log != null)
            {
                m_log.WriteLine("Warning: Unit \"{0}\" not found, default to \"{1}\"", dim, UnitNo.BACnetUnit);
            }
            // if not found, return no-unit
            return UnitNo;
        }

        public void Dump (TextWriter tw)
        {
            if (tw == null)
            {
                tw = Console.Out;
            }
            tw.WriteLine("Units: {0}", unitsFileName);
            foreach (BACnetObjectUtilsUnitStrings s in m_Units)
            {
                tw.WriteLine(s.BACnetUnit);
                tw.WriteLine("max = {0}", s.BACnetMaxPresValue);
                tw.WriteLine("min = {0}", s.BACnetMinPresValue);
                foreach (var s2 in s.EvvotorDimStrings)
                {
                    tw.WriteLine(s2);
                }
                tw.Flush();
            }
        }
    }
}
