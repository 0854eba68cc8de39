/*
 * Builds one INI-style section as text: ToString writes a bracketed header line, then one "key =
 * value" line for each added entry.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ElveRo.Evvotor.Converter
{
	public class BACnetIniSection
	{
		private string m_sectionName;
		private Dictionary<string, string> m_entries;

		public BACnetIniSection(string sectionName)
		{
			m_sectionName = sectionName;
			m_entries = new Dictionary<string, string>();
		}
	
		public void Add(string key, string value)
		{
			// Dictionary.Add throws ArgumentException on a duplicate key, so each key can appear
			// only once per section.
			m_entries.Add(key, value);
		}

		public override string ToString()
		{
			StringBuilder strBuilder = new StringBuilder();
			
			strBuilder.AppendLine("[" + m_sectionName + "]");

			string value;
			foreach (string key in m_entries.Keys)
			{
				if (!m_entries.TryGetValue(key, out value))
				{
					value = String.Empty;
				}

				strBuilder.AppendLine(key + " = " + value);
			}

			return strBuilder.ToString();
		}
	}
}
