/*
 * Converts an EvvoTor SQLite project database into a BACnet text file ending in _BACnet.bnt.
 * convert reads the project info and appends fixed header, data-link, device and
 * notification-class sections. It then loads every information point, patches names and comments
 * from the Fupla table, and turns each point into an analog or binary BACnet object with optional
 * alarm limits and, for analogs, a trend log. All sections collect in one shared list and are
 * written in creation order. The .bnt, the .bue and the log file are then registered with SPM.
 * BACnetObjectUtilsUnitStrings holds one mapping from dimension strings to a BACnet unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Data.SQLite;

using ElveRo.Evvotor.Converter.Utils;

namespace ElveRo.Evvotor.Converter
{
	// helper class for utility with max 3 strings B,S,?
	class BACnetObjectUtilsUnitStrings
	{
		/// <summary>
		/// Maps a set of EvvoTor dimension strings to one BACnet unit and optional present-value
		/// bounds. A null bound means the unit sets none.
		/// </summary>
		string m_BACnetUnit;
		string m_MaxPresentValue;
		string m_MinPresentValue;
		/// <summary>
		/// Dimension strings that lead to this unit; filled through add and tested by hasEvvotorDim
		/// with exact, case-sensitive string equality.
		/// </summary>
		List<string> m_EvvotorDimStrings = new List<string>();

		public BACnetObjectUtilsUnitStrings(string unit, string maxValue, string minValue)
		{
			m_BACnetUnit					= unit;
			m_MaxPresentValue			= maxValue;
			m_MinPresentValue			= minValue;
			m_EvvotorDimStrings.Clear();
		}

		/// <summary>
		/// Unit with no present-value bounds; convAnalogUnit then leaves the object's
		/// MaxPresentValue and MinPresentValue unchanged.
		/// </summary>
		public BACnetObjectUtilsUnitStrings(string unit)
			: this(unit, null, null)
		{
		}

		public string BACnetUnit
		{
			get{ return m_BACnetUnit;}
			set{m_BACnetUnit = value;}
		}

		public string BACnetMaxPresValue
		{
			get{ return m_MaxPresentValue;}
			set{m_MaxPresentValue = value;}
		}

		public string BACnetMinPresValue
		{
			get{ return m_MinPresentValue;}
			set{m_MinPresentValue = value;}
		}

		public List<string> EvvotorDimStrings
		{
			get{return m_EvvotorDimStrings;}
		}

		public void add(string str)
		{
			m_EvvotorDimStrings.Add(str);
		}

		public bool hasEvvotorDim(string str)
		{
			return m_EvvotorDimStrings.Contains(str);
		}
	}



	



	/// <summary>
	/// Holds the state of one conversion run: the log writer, the database path, the symbol table,
	/// the unit table and the ordered list of output sections.
	/// </summary>
	public class CalmeVo
	{
	
		/// <summary>
		/// Scratch results of getPcdResources for the point being converted; convAnalog and
		/// convDigital read them right after that call, so each point overwrites the previous
		/// point's values.
		/// </summary>
		string pcdResourcePV;
		string pcdResourceStatusFlags;

 		readonly string       m_fileName;
 		readonly int          m_pgVersion;
 		readonly StreamWriter m_logFileStream;

		/// <summary>
		/// Output sections in the order they are written to the .bnt file; the order of calls in
		/// convert decides the file layout.
		/// </summary>
		readonly ArrayList    m_sections;

		/// <summary>
		/// Assigned at the start of convert; getPcdResources reads it, so no point may be converted
		/// before convert has set it.
		/// </summary>
		EvvoTor_Symbols          m_symbols;
		readonly BACnetObjectUtilsUnits  m_Dimensions;
		readonly string       m_logFile;

		/// <summary>
		/// ermittele die beiden Ref-strings aus der Symbol-Liste der entsprechenden Funktionsbox
		/// </summary>
		/// <param name="infoPkt"></param>
		/// <returns></returns>
		private int getPcdResources(EvvoTor_InformationsPunkt infoPkt)
		{
			// Returns 0 or ERR_EVVOTOR_INFO_MISSING_FBOX_REFERENZ. A symbol shorter than 4 characters
			// counts as not found, and both references are then left empty.
			int ret	= 0;
			this.pcdResourcePV			= "";
			this.pcdResourceStatusFlags	= "";

			// The P1 flag is passed on so the symbol lookup can treat P1 points differently.
			string pcdResource = m_symbols.getSymbol(infoPkt, isIP_P1(infoPkt));
			if(pcdResource.Length < 4)
			{
				m_logFileStream.WriteLine("Error: Symbol Referenz zum infoPkt nicht gefunden IP_ID: {0} Name: {1}", infoPkt.IP_ID, infoPkt.Name);
				ret = EvvoTor.ERR_EVVOTOR_INFO_MISSING_FBOX_REFERENZ;
			}
			else
			{
				// Non-P1 symbols get property suffixes, e.g. symbol "Boiler.Temp" gives
				// "Boiler.Temp.PV" and "Boiler.Temp.StatusFlags". P1 symbols are kept bare here,
				// and the converters later append ".Value" and ".State".
				if(!isIP_P1(infoPkt))
				{
					pcdResourcePV			= pcdResource + ".PV";
					pcdResourceStatusFlags	= pcdResource + ".StatusFlags";
				}
				else // P1-IPs
				{
					pcdResourcePV			= pcdResource;
					pcdResourceStatusFlags	= pcdResource + ".StatusFlags";
					// workaorund empty P1 IP with missing name
					if (String.IsNullOrEmpty(infoPkt.Name))
					{
						// D8 pads to eight digits, e.g. IP_ID 100005 becomes "ID_00100005", which
						// passes isValidBACnetName.
						infoPkt.Name = String.Format("ID_{0:D8}", infoPkt.IP_ID);
					}
		
		        }
			}
			return ret;
		}
		/// <summary>
		/// Accepts only ASCII letters, digits and underscores, with at least one character, so an
		/// empty name fails as well as one with spaces or umlauts.
		/// </summary>
		public static bool isValidBACnetName(string objName)
		{
			Regex objAlphaPattern =  new Regex(@"^[A-Za-z0-9_]+$", RegexOptions.IgnoreCase);
			return objAlphaPattern.IsMatch(objName);
		}

        /// <summary>
        /// Builds one analog object: input points become AI, output and in/out points become AV.
        /// Name and comment checks only log and never stop the conversion. After the object is
        /// built, units, status flags and alarm limits are set. The section is added before
        /// trending so that a trend log always follows the object it refers to.
        /// </summary>
        int convAnalog(EvvoTor_InformationsPunkt infoPkt)
		{
			int ret						= 0;
			BACnetObject backnetobj		= null;

			//  ermittele die beiden Ref-strings aus der Symbol-Liste der entsprechenden Funktionsbox
			ret = getPcdResources(infoPkt);
			// A missing symbol ends the point here, so no section at all is written for it.
			if(ret != 0)
				return ret;

			if(infoPkt.Bez.Length == 0)
				m_logFileStream.WriteLine("Error: IP {0} has no comment defined", infoPkt.IP_ID);

			if(!isValidBACnetName(infoPkt.Name))
				m_logFileStream.WriteLine("Error: IP {0} Name has invalid characters {1}", infoPkt.IP_ID, infoPkt.Name);

			switch(infoPkt.PcdUse)
			{
				case EvvoTor.PCDUSE_INPUT:  
					// A P1 input reads value and state from two properties of the same symbol,
					// e.g. "X" gives "X.Value" and "X.State"; non-P1 points pass no state source.
					if(!isIP_P1(infoPkt))
						backnetobj = new BACnetObject_AI(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV, null, false);
					else
						backnetobj = new BACnetObject_AI(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV + ".Value", this.pcdResourcePV + ".State", false);
					break;

				case EvvoTor.PCDUSE_OUTPUT: 
					if(!isIP_P1(infoPkt))
						backnetobj = new BACnetObject_AV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV, null, false);
					else
						backnetobj = new BACnetObject_AV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV + ".Value", this.pcdResourcePV + ".State", false);
					break;

				case EvvoTor.PCDUSE_INOUT:  
					if(!isIP_P1(infoPkt))
						backnetobj = new BACnetObject_AV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV, null, false);
					else
						backnetobj = new BACnetObject_AV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV + ".Value", this.pcdResourcePV + ".State", false);

					break;
						
				default:				 
					ret = EvvoTor.ERR_EVVOTOR_INFO_UKNOWN_TYPE;
					m_logFileStream.WriteLine("Error: infoPkt unbehandeltes Feld PCDUSE <{0}> in IP_ID <{1}>", infoPkt.PcdUse, infoPkt.IP_ID);
					// Returning here skips the section, so an unknown PcdUse value produces no
					// object.
					return ret; // error no data ==> no further processing
			}

			if(ret == 0)
			{
				convAnalogUnit(infoPkt, backnetobj);

				backnetobj.StatusFlags	= this.pcdResourceStatusFlags;
				// Every analog object gets the same fixed COV increment, whatever its unit.
				backnetobj.COVincrement	= "1"; // by default "0" Schritt als Limit, Meldung
			}

			// Setze von EvvoTor-Grenzwerten die BACnet-Grenzen und die Limit-Mleldungsklasse	 
            if (ret == 0) // convert Alarming
                ret = convAnalogAlarming(infoPkt, backnetobj);

			// Added after alarming so the section already contains the limit settings.
			m_sections.Add(backnetobj.createObject());

			if(ret == 0) // concert Trending
				ret = convAnalogTrending(infoPkt, backnetobj);

			return ret;
		}

		/// <summary>
		/// Copies the unit and any present-value bounds found for the point's dimension onto the
		/// object; always returns 0.
		/// </summary>
		int convAnalogUnit(EvvoTor_InformationsPunkt infoPkt, BACnetObject backnetobj)
		{
			// Finde in EvvoTor Dimension die BACnet-Units
			BACnetObjectUtilsUnitStrings strUnits = m_Dimensions.findBACnetUnitsFromEvvotorDim(infoPkt.Dim);

			// set Unit
			backnetobj.Units = strUnits.BACnetUnit;

			// set MaxPresentValue
			if(strUnits.BACnetMaxPresValue != null)
				backnetobj.MaxPresentValue = strUnits.BACnetMaxPresValue;

			// set MinPresentValue
			if(strUnits.BACnetMinPresValue != null)
				backnetobj.MinPresentValue = strUnits.BACnetMinPresValue;
			return 0;
		}

        /// <summary>
        /// Reads the limits for this point from the database on every call; with no limits the
        /// object gets no alarm settings. The highest low limit and the lowest high limit win,
        /// together with their priorities. Example: &lt;10 prio 2, &lt;=20 prio 3, &gt;80 prio 4,
        /// &gt;=90 prio 1 give low 20, high 80, prio 4. Low and high start from the first limit's
        /// value and priority whatever its type, so a side that is never used keeps that start
        /// value and still enters the deadband and the priority choice.
        /// </summary>
        int convAnalogAlarming(EvvoTor_InformationsPunkt infoPkt, BACnetObject backnetobj)
		{
			// Get EvvoTor-Grenzwert-Liste
			EvvoTor_GrenzwertCollection grenzwertList	= new EvvoTor_GrenzwertCollection(m_fileName, infoPkt.IP_ID);

			// Suche aus grernzwerten benutzte Grenzen
			if(grenzwertList.Count > 0)
				backnetobj.Alarming = true;
			else
				return 0;

			// Var zum Speichern der Grenzswerte
			EvvoTor_Grenzwert grenzwert_1		= grenzwertList[0];
			double high						= grenzwert_1.Wert;
			double low						= grenzwert_1.Wert;
			double deadBand					= 0.5;
			bool   usedLow					= false;
			bool   usedHigh					= false;
			int    prioLow					= grenzwert_1.Prio;
			int    prioHigh					= grenzwert_1.Prio;

			// Get ober and lower limit
			foreach(EvvoTor_Grenzwert item in grenzwertList)
			{
				// Each limit is written to the log, indented by four spaces.
				item.Dump(m_logFileStream, 4);

				switch(item.Typ) 
				{
					// Feld Typ enthält Information ob der Grenzwert vom Typ "<=" oder "<" ist.
					// TYP: ByteField wobei
					// 1 => kleiner <
					// 2 => kleiner gleich <=

					case EvvoTor.GRENZWERT_TYP_LESS: 
					case EvvoTor.GRENZWERT_TYP_LESS_OR_EQUAL:
					{
						// The first low limit is always taken; later ones only replace it when
						// higher.
						if(!usedLow || item.Wert > low)
						{
							low     = item.Wert;
							prioLow = item.Prio;
						}
						usedLow	= true;
						break;
					}
					// Feld Typ enthält Information ob der Grenzwert vom Typ ">=" oder ">" ist.
					// TYP: ByteField wobei
					// 4 => groesser gleich >=
					// 5 => groesser >

					case EvvoTor.GRENZWERT_TYP_GREATER_OR_EQUAL:
					case EvvoTor.GRENZWERT_TYP_GREATER:
					{
						// The first high limit is always taken; later ones only replace it when
						// lower.
						if(!usedHigh || item.Wert < high)
						{
							high     = item.Wert;
							prioHigh = item.Prio;
						}
						usedHigh = true;
						break;
					}

					default: 
					{
						if(item.Typ == EvvoTor.GRENZWERT_TYP_EQUAL || item.Typ == EvvoTor.GRENZWERT_TYP_N_TIMES_GREATER)
							m_logFileStream.WriteLine("Error: Unerlaubter Grenzwert Typ {0} in GW_ID {1} verwendet", item.Typ, item.GW_ID);
						else
							m_logFileStream.WriteLine("Error: unbekannter Grenzwert Typ {0} verwendet", item.Typ);
						break;
					}
				}
			}

			// One percent of the mean absolute limit, at least 0.5. Example: low 20, high 80 gives
			// 50 * 0.01 = 0.5; low 200, high 1000 gives 600 * 0.01 = 6.
			deadBand  = (Math.Abs(low) + Math.Abs(high)) / 2.0 * 0.01;
			if(deadBand < 0.5)
				deadBand = 0.5;

			// The pair is (low enabled, high enabled), e.g. only a high limit gives "(0,1)".
			backnetobj.LimitEnable = "(0,0)";
			if(usedLow && !usedHigh)
				backnetobj.LimitEnable = "(1,0)";
			if(!usedLow && usedHigh)
				backnetobj.LimitEnable = "(0,1)";
			if(usedLow && usedHigh)
				backnetobj.LimitEnable = "(1,1)";

			// double.ToString() follows the current culture, so the decimal separator written here
			// depends on the machine's settings.
			backnetobj.Deadband	   = deadBand.ToString();

			// An unused side falls back to the object's present-value bound, which convAnalogUnit
			// may have set from the unit table.
			if(usedHigh)
				backnetobj.HighLimit   = high.ToString();
			else
				backnetobj.HighLimit   = backnetobj.MaxPresentValue;

			if(usedLow)
				backnetobj.LowLimit    = low.ToString();
			else
				backnetobj.LowLimit    = backnetobj.MinPresentValue;

			// take the bigher prio of both in the high and low limit class
			// 14080 >     80  Panne
			// 14120 >    120 	Voralarm
			// 14160	  160	Meldung
			int prio = prioLow;

			// The higher number wins, so a prio 4 high limit with a prio 2 low limit gives prio 4.
			if(prioHigh > prioLow)
				prio  = prioHigh;

			// The numbers chosen here must match the notification-class instances created in
			// CreateNotificationClass; 1 and 2 share 14160, and any other value also ends in 14160
			// with a log entry.
			switch(prio)
			{
				case 4	:  	backnetobj.NotificationClass = "14080"; // Panne
					       break;
				case 3	:  	backnetobj.NotificationClass = "14120"; // Voralarm
					        break;
				case 2	:  	backnetobj.NotificationClass = "14160"; // Meldung
					        break;
				case 1	:  	backnetobj.NotificationClass = "14160"; // Meldung
					        break;
				default:	backnetobj.NotificationClass = "14160"; // Meldung
					        m_logFileStream.WriteLine("Error: infoPkt default Prioritaet verwendet {0}", prio);
					        break;
			}

			return 0;
		}

        /// <summary>
        /// Adds a trend log only when the point has a positive delta or a positive interval. The
        /// log takes the point's IP_ID as instance and refers to the object's present-value. Always
        /// returns 0.
        /// </summary>
        int convAnalogTrending(EvvoTor_InformationsPunkt infoPkt, BACnetObject backnetobj)
		{
			double delta	= infoPkt.Delta;
			int    intervall	= infoPkt.Intervall;

			if(delta > 0.0 || intervall > 0)
			{
				// The object name "TrendLog_" plus the IP_ID stays a valid BACnet name, e.g.
				// "TrendLog_1234".
				BACnetObject backnetTL = new BACnetObject_TL(infoPkt.IP_ID, "TrendLog_" + infoPkt.IP_ID.ToString(), infoPkt.Name, null, false);

				backnetTL.RefObjectType     = backnetobj.ObjType;
				backnetTL.RefObjectIndex    = backnetobj.ObjID.ToString();
				backnetTL.RefObjectProperty = "present-value";
				// Interval in seconds times 100 gives hundredths of a second, e.g. 60 becomes
				// "6000"; 0 is written when only a delta is set.
				backnetTL.LogInterval       = (100 * intervall).ToString(); // BACnet Intervall in HundertstelSekunden
				backnetTL.ClientCOVInc      = delta.ToString();
				backnetTL.Alarming			= true;
                // 50200 is the trend-log notification class created in CreateNotificationClass.
                backnetTL.NotificationClass = "50200";// Füllstand Trendlog

				m_sections.Add(backnetTL.createObject());
			}
			return 0;
		}

        private CScriptEngine m_scriptEngine = new CScriptEngine("TestScript.cs");

		




		/// <summary>
		/// Opens the log next to the input file with a fixed name; FileMode.Create truncates any
		/// earlier log, and AutoFlush writes each line at once so the log is complete even if the
		/// run stops early. A .bue path, in any letter case, is replaced by the .db3 file of the
		/// same name, e.g. "Plant.bue" becomes "Plant.db3"; other paths are used as given.
		/// </summary>
		public CalmeVo(string fileName, int pgVersion)
 		{
			string dir  = Path.GetDirectoryName(fileName);
			m_logFile   = Path.Combine(dir, "ElveRo.Evvotor.Converter.log");

			FileStream stream   = File.Open(m_logFile, FileMode.Create, FileAccess.Write, FileShare.Read);
			m_logFileStream     = new StreamWriter(stream, Encoding.Default);
			m_logFileStream.AutoFlush = true;
			m_logFileStream.WriteLine("CalmeVo Converter Start " + DateTime.Now);
			m_logFileStream.WriteLine("Cmd: {0}\n", Environment.CommandLine);
			

			// The unit table gets the log writer and dumps its content there before any point is
			// converted.
			m_Dimensions                   = new BACnetObjectUtilsUnits(m_logFileStream);
			m_Dimensions.Dump(m_logFileStream);

     		m_fileName						= fileName.EndsWith(".bue", StringComparison.OrdinalIgnoreCase) ? Path.ChangeExtension(fileName, ".db3") : fileName;
     		m_pgVersion						= pgVersion;
     		m_sections						= new ArrayList();
        }

		/// <summary>
		/// IDs from 100000 upward are P1 points; 99999 itself is not.
		/// </summary>
		public bool isIP_P1(EvvoTor_InformationsPunkt info)
		{
			return info.IP_ID > EvvoTor.LIMIT_IPID_P1;
		}

		public ArrayList sections	     
 		{
			get { return m_sections; }
		}

 		public int pgVersion	     
 		{
			get { return m_pgVersion; }
		}

 		public StreamWriter LogFileStream   
 		{
			get { return m_logFileStream; }
		}

 		public string LogFileName           
 		{
			get { return m_logFile; }
		}

		/// <summary>
		/// Runs the whole conversion. ret is overwritten by each point that reaches convAnalog or
		/// convDigital, so the return value reflects only the last such point and earlier errors
		/// show up only in the log. A failing query throws, with the database still closed by the
		/// finally block.
		/// </summary>
		public int convert(EvvoTor_Symbols bs)
		{
			int ret = 0;
			m_symbols = bs;

			myDb db = new myDb(m_fileName);
			List<string[]> Q = null;
			db.Open();
			try
			{
				Q = db.Query("SELECT * FROM SAIA_INFO;");
			}
			finally
			{
				db.Close();
			}

			foreach (string[] row in Q)
			{
				// Columns are read by position, so the first three columns of SAIA_INFO are taken
				// as version, database and project.
				m_logFileStream.WriteLine("Version  : " + row[0]);
				m_logFileStream.WriteLine("Database : " + row[1]);
				m_logFileStream.WriteLine("Project  : " + row[2] + "\n");
			}


			// Erzeuge BACnet-Objekte mit festen Instanz-IDs
			CreateHeaderClass();
			// The results of these Create calls are not checked; a device table without rows only
			// logs to SPM and the conversion goes on.
			CreateDataLinkClass();
			CreateDeviceClass();
			// Erzeuge einen Meta-Eintrag fuer die Prioritaets-Gruppen
			CreateNotificationClass();


			// Lese alle InfoPunkte
			EvvoTor_InformationsPunktCollection infoPkts = new EvvoTor_InformationsPunktCollection(m_fileName);
			// Patching runs before the loop so the name checks and object names below use the
			// Fupla values.
			PatchFromFupla(infoPkts);

			// convert IPs
			foreach (EvvoTor_InformationsPunkt infoPkt in infoPkts)
			{
				infoPkt.Dump(m_logFileStream, 0);

				if(!isIP_P1(infoPkt))
				{
					// Only non-P1 points are checked here; an empty P1 name gets a generated one
					// in getPcdResources.
					if(infoPkt.Name.Length == 0)
						m_logFileStream.WriteLine("Error: infoPkt Name ist leer <{0}> in IP_ID <{1}>", infoPkt.Name, infoPkt.IP_ID);

					switch(infoPkt.Typ)
					{
						case EvvoTor.TYP_ANALOG:     
							ret = convAnalog(infoPkt);
							break;
						case EvvoTor.TYP_DIGITAL:    
							ret = convDigital(infoPkt);
							break;
						default:				 
							m_logFileStream.WriteLine("Error: infoPkt unbehandelter Typ {0}", infoPkt.Typ);
							break;
					}
				}
				else // P1-IPS
				{
					// P1 types use their own numbering, and the stored PcdUse is replaced from the
					// type before conversion. Counters only log, and any other type value is
					// skipped with no log entry.
					switch(infoPkt.Typ)
					{
						case EvvoTor.TYP_P1_ANALOG_IMP:     
							infoPkt.PcdUse = EvvoTor.PCDUSE_INPUT;
							ret = convAnalog(infoPkt);
							break;
						case EvvoTor.TYP_P1_ANALOG_OUT:    
							infoPkt.PcdUse = EvvoTor.PCDUSE_OUTPUT;
							ret = convAnalog(infoPkt);
							break;
						case EvvoTor.TYP_P1_DIGITAL_IMP:     
							infoPkt.PcdUse = EvvoTor.PCDUSE_INPUT;
							ret = convDigital(infoPkt);
							break;
						case EvvoTor.TYP_P1_DIGITAL_OUT:    
							infoPkt.PcdUse = EvvoTor.PCDUSE_OUTPUT;
							ret = convDigital(infoPkt);
							break;
						case EvvoTor.TYP_P1_COUNTER:    
							m_logFileStream.WriteLine("Error: infoPkt unbehandelter Typ Zäler");
							break;
					}
				}
			}

			// Erzeuge MV
			CreateMultiValueClass();

			// Erzeuge BACnet_Datei
			List<string> pathComps  = Misc.SplitFileName(m_fileName);
			// The last path part is renamed, e.g. "C:\Proj\Plant.db3" becomes
			// "C:\Proj\Plant_BACnet.bnt".
			string fileNameBnt     = pathComps[pathComps.Count -1];
			fileNameBnt             = Path.GetFileNameWithoutExtension(fileNameBnt);
			fileNameBnt             += @"_BACnet.bnt";
			pathComps[pathComps.Count -1] = fileNameBnt;
			fileNameBnt  = Misc.MergeFileName(pathComps);
			// FileMode.Create replaces any earlier .bnt of the same name.
			FileStream   stream      = File.Open(fileNameBnt, FileMode.Create, FileAccess.Write, FileShare.Read);

			using (StreamWriter sw = new StreamWriter(stream, Encoding.Default))
			{
				foreach(BACnetIniSection section in m_sections)
				{
					// Each section writes its own text, followed by one line break.
					sw.WriteLine(section.ToString());
				}
				sw.Close();
			}

			// Erg bnt und die bue in die SPM einstellen
			string fileNameBue = Path.ChangeExtension(m_fileName, "bue");

			// The .bnt and the .bue are only added when the .bue belongs to a device; otherwise
			// the reason is logged.
			if(SPM.IsFilePartOfDevice(fileNameBue))
			{
				if(!SPM.AddFile(fileNameBnt,  true, false))
					m_logFileStream.WriteLine("Error: Cannot add <{0}> to project", fileNameBnt);

				if(!SPM.AddFile(fileNameBue,  false, false))
					m_logFileStream.WriteLine("Error: Cannot add <{0}> to project", fileNameBue);
			}
			else
			{
				m_logFileStream.WriteLine("Error: <{0}> is not part of the project or SPM is not running", fileNameBue);
			}

			// Falls vorhanden Log_Datei
			if(m_logFile != null && !SPM.AddFile(m_logFile, false, false))
					m_logFileStream.WriteLine("Error: Cannot add <{0}> to project", m_logFile);

			return ret;
		}

		/// <summary>
		/// Patch Name and Bezfrom Fubla, because infopoint may has not the latest name.
		/// </summary>
		private void PatchFromFupla(EvvoTor_InformationsPunktCollection infoPkts)
		{
			myDb db = new myDb(m_fileName);
			List<string[]> Q = null;
			db.Open();
			try
			{
				Q = db.Query("SELECT REF, NAME, COMMENT, FILENAME, PAGE FROM SAIA_FUPLA_INFO;");
			}
			finally
			{
				db.Close();
			}

			// foreach Fulpa-Entry patch information into EvvoTor-Info-Point
			m_logFileStream.WriteLine("\nPatchFromFupla:");
			foreach(string[] row in Q)
			{
				string fid	 = row[0];
				string fname = row[1];
				string fcom	 = row[2];
				string ffile = row[3];
				string fpage = row[4];

				m_logFileStream.WriteLine("Process Fulpa ID <{0}> Name <{1}> Bez <{2}> File={3} Page={4}", fid, fname, fcom, ffile, fpage);

				// Fulpa-ID is in fact the IP_ID but sotred in an text field
				// pass trough all Fuplas of a project

				int id;
				// Key could be a string or an Int
				EvvoTor_InformationsPunkt pkt = int.TryParse(fid, out id) ? infoPkts.FindId(id) : infoPkts.FindName(fid);
				if(pkt == null)
					m_logFileStream.WriteLine("Error: Fupla ref <{0}> not found in IP table", fid);
				else
				{
					if(!string.IsNullOrEmpty(fname) && pkt.Name != fname)
					{
						m_logFileStream.WriteLine("Replace Name <{0}> with <{1}> for IP_ID={2}", pkt.Name, fname, pkt.IP_ID);
						pkt.Name = fname;
					}

					if(!string.IsNullOrEmpty(fcom) && pkt.Bez != fcom)
					{
						m_logFileStream.WriteLine("Replace Bez <{0}> with <{1}> for IP_ID={2}", pkt.Bez, fcom, pkt.IP_ID);
						pkt.Bez = fcom;
					}

					if(string.IsNullOrEmpty(pkt.Name))
						m_logFileStream.WriteLine("Error: Name is empty for IP_ID={0}", pkt.IP_ID);
					if(string.IsNullOrEmpty(pkt.Bez))
						m_logFileStream.WriteLine("Error: Bez is empty for IP_ID={0}", pkt.IP_ID);
				}
			}
			m_logFileStream.WriteLine("\n");
		}

        /// <summary>
        /// Same steps as convAnalog, but input points become BI and output and in/out points become
        /// BV, with no units and no trend log.
        /// </summary>
        int convDigital(EvvoTor_InformationsPunkt infoPkt)
		{
			int ret					= 0;
			BACnetObject backnetobj	= null;

			//  ermittele die beiden Ref-strings aus der Symbol-Liste der entsprechenden Funktionsbox
			ret = getPcdResources(infoPkt);
			if(ret != 0)
				return ret;

			if(infoPkt.Bez.Length == 0)
				m_logFileStream.WriteLine("Error: IP {0} has no comment defined", infoPkt.IP_ID);
			
			if(!isValidBACnetName(infoPkt.Name))
				m_logFileStream.WriteLine("Error: IP {0} Name has invalid characters {1}", infoPkt.IP_ID, infoPkt.Name);


			switch(infoPkt.PcdUse)
			{
				case EvvoTor.PCDUSE_INPUT:  
					if(!isIP_P1(infoPkt))
						backnetobj = new BACnetObject_BI(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV, null, false);
					else
						backnetobj = new BACnetObject_BI(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV + ".Value", this.pcdResourcePV + ".State", false);
					break;

				case EvvoTor.PCDUSE_OUTPUT: 
					if(!isIP_P1(infoPkt))
						backnetobj = new BACnetObject_BV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV, null, false);
					else
						backnetobj = new BACnetObject_BV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV + ".Value", this.pcdResourcePV + ".State", false);
					break;

				case EvvoTor.PCDUSE_INOUT:  
					if(!isIP_P1(infoPkt))
						backnetobj = new BACnetObject_BV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV, null, false);
					else
						backnetobj = new BACnetObject_BV(infoPkt.IP_ID, infoPkt.Name, infoPkt.Bez, this.pcdResourcePV + ".Value", this.pcdResourcePV + ".State", false);
					break;
						
				default:				 
					ret = EvvoTor.ERR_EVVOTOR_INFO_UKNOWN_TYPE;
					m_logFileStream.WriteLine("Error: infoPkt unbehandeltes Feld PCDUSE <{0}> in IP_ID <{1}>", infoPkt.PcdUse, infoPkt.IP_ID);
					return ret; // error no data ==> no further processing
			}

			if(ret == 0)
			{
				backnetobj.StatusFlags  = this.pcdResourceStatusFlags;
				backnetobj.COVincrement = "1";
			}

			// Setze von EvvoTor-Grenzwerten die BACnet-Grenzen und die Limit-Meldungsklasse	 
			// Achtung Grenzwerte bziehen sich auf PCD-PV
			if(ret == 0) // convert Alarming
				ret = convDigitalAlarming(infoPkt, backnetobj);

			m_sections.Add(backnetobj.createObject());

			return ret;
		}

		/// <summary>
		/// Uses only the first limit of the point; any further limits are ignored. The value is
		/// cast to int, so 0.7 becomes 0. Values outside 0..1 are logged and set to 0 for the alarm
		/// value, while low keeps the truncated value, and the text choice for types 2 to 4 tests
		/// low. Types 1 and 5 invert the value: "&lt; 1" alarms at 0 and "&gt; 0" alarms at 1.
		/// Always returns 0.
		/// </summary>
		int convDigitalAlarming(EvvoTor_InformationsPunkt infoPkt, BACnetObject backnetobj)
		{
			int ret = 0;
			// Get EvvoTor-Grenzwert-Liste
			EvvoTor_GrenzwertCollection grenzwertList	= new EvvoTor_GrenzwertCollection(m_fileName, infoPkt.IP_ID);

			// Suche aus grernzwerten benutzte Grenzen
			if(grenzwertList.Count > 0)
				backnetobj.Alarming = true;
			else
				return 0;

			// Im Digitalen Bereich gibt es nur einen Grenzwert
			// Var zum Speichern der Grenzswerte
			EvvoTor_Grenzwert grenzwert_1		= grenzwertList[0];
			int high						= (int)grenzwert_1.Wert;
			int low							= (int)grenzwert_1.Wert;
			int    grenztyp					= grenzwert_1.Typ;
			int    prio						= grenzwert_1.Prio;

			//Validate: Alarm-Wert darf nur 0 oder 1 sein!
			if( high < 0 || high > 1)
			{
				m_logFileStream.WriteLine("Error: Grenzwert(Wert) unklar, (Digital erlaubt 0/1) in GW_ID: {0} ", grenzwert_1.GW_ID);
				high = 0; //Korrigieren
			}

			//Sonderbehandlung: NO/NC?
			if((grenztyp == EvvoTor.GRENZWERT_TYP_LESS) ||  (grenztyp == EvvoTor.GRENZWERT_TYP_GREATER))
			{
				if(high == 0)
					high = 1;
				else
					high = 0;
			}

			// Written as "0" or "1".
			backnetobj.AlarmValue  = high.ToString();

			// Bestimme die Meldeklasse anhand der Prioritaet
			switch(prio)
			{
				case 4 :  	backnetobj.NotificationClass = "14080"; // Panne
					        break;
				case 3	:  	backnetobj.NotificationClass = "14120"; // Voralarm
					    	break;
				case 2	:  	backnetobj.NotificationClass = "14160"; // Meldung
					        break;
				case 1	:  	backnetobj.NotificationClass = "14160"; // Meldung
					        break;
				default:	backnetobj.NotificationClass = "14160"; // Meldung default
					        m_logFileStream.WriteLine("Error: infoPkt default Prioritaet verwendet {0} in GW_ID: {1}", prio, grenzwert_1.GW_ID);
					        break;
			}

			/* Besonderheiten:
			 * BACnet-Flags:
			 *	<L><NC><GT> Bei Grenzwerttyp 2 <= bit1 = Togglebit (NO), 1 > NC
			 *	BACnet Deadband nicht benutzt, da Digital
			 */
			switch(grenztyp)
			{
				case EvvoTor.GRENZWERT_TYP_LESS		: backnetobj.TextActive		 = "Normal";
							  backnetobj.TextInActive	 = "Stoerung";
					    	  break;

				case EvvoTor.GRENZWERT_TYP_GREATER	: backnetobj.TextActive		 = "Stoerung";
							  backnetobj.TextInActive	 = "Normal";
					    	  break;

				case EvvoTor.GRENZWERT_TYP_LESS_OR_EQUAL: case EvvoTor.GRENZWERT_TYP_EQUAL: case EvvoTor.GRENZWERT_TYP_GREATER_OR_EQUAL:
							  if(low == 0)
							  {
								  backnetobj.TextActive   = "Normal";
								  backnetobj.TextInActive = "Stoerung";
							  }
							  else
							  {
								  backnetobj.TextActive   = "Stoerung";
								  backnetobj.TextInActive = "Normal";
							  }
							  break;
				default      : m_logFileStream.WriteLine("Error: Unbekannter Grenzwert Typ {0} in GW_ID: {1}", grenztyp, grenzwert_1.GW_ID);
							  break;
			}

			return ret;

		}

        int convDigitalTrending(EvvoTor_InformationsPunkt infoPkt, BACnetObject backnetobj)
		{
			return 0;
		}




		/// <summary>
		/// Creates four notification classes: 14080, 14120 and 14160 for the limit priorities and
		/// 50200 for trend logs. The alarm and trend code refers to them only by these numbers, so
		/// a change here needs the same change there. Each name is "4910000" followed by the
		/// instance number, and each class repeats one priority value three times.
		/// </summary>
		bool CreateNotificationClass()
		{
			// Create common entries for group

			//here: Gruppen mit Prioritäten anlegen
			// 14080 >     80  Panne
			// 14120 >    120 	Voralarm
			// 14160	  160	Meldung

			BACnetObject_NotificationClass backnetMc = new BACnetObject_NotificationClass();
			backnetMc.ObjID			  = 14080;
			backnetMc.ObjName         = "491000014080";
			backnetMc.Description	  = "Meldungsklasse Prioritaet 080";
			backnetMc.Priority        = "(80,80,80)";
			m_sections.Add(backnetMc.createObject());

			backnetMc = new BACnetObject_NotificationClass();
			backnetMc.ObjID			  = 14120;
			backnetMc.ObjName         = "491000014120";
			backnetMc.Description	  = "Meldungsklasse Prioritaet 120";
			backnetMc.Priority        = "(120,120,120)";
			m_sections.Add(backnetMc.createObject());

			backnetMc = new BACnetObject_NotificationClass();
			backnetMc.ObjID			  = 14160;
			backnetMc.ObjName         = "491000014160";
			backnetMc.Description	  = "Meldungsklasse Prioritaet 160";
			backnetMc.Priority        = "(160,160,160)";
			m_sections.Add(backnetMc.createObject());

			// extra für TL
			backnetMc = new BACnetObject_NotificationClass();
			backnetMc.ObjID			  = 50200;
			backnetMc.ObjName         = "491000050200";
			backnetMc.Description	  = "Meldungsklasse Fuellstand Trendlog";
			backnetMc.Priority        = "(200,200,200)";
			m_sections.Add(backnetMc.createObject());

			return true;
		}

		/// <summary>
		/// Only the first row of the Ust table is used; its USt_ID becomes the device instance.
		/// Without rows the error goes to SPM and no device section is written.
		/// </summary>
		bool CreateDeviceClass()
		{
			// read Anlagestammtsaetze
			EvvoTor_UstCollection ustList = new EvvoTor_UstCollection(m_fileName);
			if(ustList.Count == 0)
			{
				SPM.LogErrorToSpm(string.Format("Error 1: {0}: :{1}\n", m_fileName, ustList.ErrorMessage));
				return false; // error occured
			}
			
			// for Device is the first Anlagestammsatz parameter sufficent
			EvvoTor_Ust ustItem = ustList[0];

			// Create Device info
			BACnetObject_Device device = new BACnetObject_Device();
			device.ObjID        = ustItem.USt_ID;
			device.ObjName	    = ustItem.Bez;
			// Six fields are joined with " / " into one description.
			device.Description  = ustItem.Bez + " / " + ustItem.Ort + " / " + ustItem.Nummer + " / " +
				ustItem.Version + " / " + ustItem.LSt_Nummer + " / " + ustItem.Zust;
			device.Location	    = ustItem.Ort;

			m_sections.Add(device.createObject());

			return true;
		}

		/// <summary>
		/// Writes one multistate-value object per subsystem. An empty list without an error message
		/// is a valid case and returns true; an empty list with an error message is reported to SPM
		/// and returns false.
		/// </summary>
		bool CreateMultiValueClass()
		{
			// read SubSys
			EvvoTor_SubSysCollection subSysList = new EvvoTor_SubSysCollection(m_fileName, false);
			if(subSysList.Count == 0)
			{
                if (subSysList.ErrorMessage != null)
                {
                    SPM.LogErrorToSpm(string.Format("Error 1: {0}: :{1}\n", m_fileName, subSysList.ErrorMessage));
                    return false; // error occured
                }
                else
                {
                    // The List can be empty without any error!
                    return true;
                }
			}

			BACnetObject_MV mv;

			foreach(EvvoTor_SubSys item in subSysList)
			{
				mv              = new BACnetObject_MV();
				mv.ObjID        = item.SubSys_ID;
				mv.ObjName	    = item.Bez;
				// SubSys_ID 12 gives "P1.SubSysState_00000012".
				mv.PresentValue = string.Format("P1.SubSysState_{0:D8}", item.SubSys_ID);
				mv.Description  = string.Format("{0}, {1}", item.Bez, item.Ort);

				m_sections.Add(mv.createObject());
			}

			return true;
		}

		bool CreateHeaderClass()
		{
			BACnetObject backnetobj = new BACnetObject_Header();
			// e.g. "C:\Proj\Plant.db3" gives the header name "Plant".
			backnetobj.ObjName      = Path.GetFileNameWithoutExtension(m_fileName);
			m_sections.Add(backnetobj.createObject());

			return true;
		}

		bool CreateDataLinkClass()
		{
			BACnetObject backnetobj = new BACnetObject_DataLink();
			m_sections.Add(backnetobj.createObject());

			return true;
		}
	}
}
