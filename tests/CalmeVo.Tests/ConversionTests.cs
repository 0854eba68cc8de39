using System.Diagnostics;
using System.IO;
using System.Linq;
using ElveRo.Evvotor.Converter;
using Xunit;

namespace CalmeVo.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void ConvertsProjectIntoBacnetConfiguration()
        {
            using (var project = new TestProject())
            {
                project.Point(10, "Temp_Aussen", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT, "°C", "Aussentemperatur", intervall: 60, delta: 0.5)
                       .Limit(10, EvvoTor.GRENZWERT_TYP_LESS, -10, 2)
                       .Limit(10, EvvoTor.GRENZWERT_TYP_GREATER, 35, 3)
                       .Point(21, "Freigabe", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_OUTPUT)
                       .Point(100123, "", EvvoTor.TYP_P1_ANALOG_IMP, EvvoTor.PCDUSE_UNUSED, "kW")
                       .SubSys(2, 100000, 100999, "P1 Zaehler");

                Assert.Equal(0, project.Run(project.Bue, "PG5=20000"));

                var bnt = project.Bnt();
                Assert.Equal(new[] { "header", "data_link 1", "DE 7", "NC 14080", "NC 14120", "NC 14160", "NC 50200",
                                     "AI 10", "TR 10", "BV 21", "AI 100123", "MV 2" }, bnt.Keys);
                var ai = bnt["AI 10"];
                Assert.Equal("%(EvvoTor_BACnet.FBoxRef_10.PV) || RS(10.0)", ai["present-value"]);
                Assert.Equal("degrees-celsius", ai["units"]);
                Assert.Equal("35", ai["high-limit"]);
                Assert.Equal("-10", ai["low-limit"]);
                Assert.Equal("14120 || WP", ai["notification-class"]);
                Assert.Equal("((analog-input,10),present-value) || R", bnt["TR 10"]["log-device-object-property"]);
                Assert.Equal("6000|| WP", bnt["TR 10"]["log-interval"]);
                Assert.Equal("%(EvvoTor_BACnet.FBoxRef_21.PV) || W", bnt["BV 21"]["present-value"]);
                // A P1 point without a name is named after its ID.
                Assert.Equal("ID_00100123", bnt["AI 100123"]["object-name"]);
                Assert.Equal("%(P1.ID_00100123.State) || R", bnt["AI 100123"]["reliability"]);
                Assert.Equal("kilowatts", bnt["AI 100123"]["units"]);
                Assert.Equal("%(P1.SubSysState_00000002) || R", bnt["MV 2"]["present-value"]);

                Assert.Contains("Version  : 2.1", project.Log);
                Assert.DoesNotContain("Error:", project.Log);
                Assert.Contains("finished status=0", project.Log);
            }
        }

        [Fact]
        public void AnalogLimitsTakeTheTightestBandAndTheHigherPriority()
        {
            using (var project = new TestProject())
            {
                project.Point(1, "Band", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT)
                       .Limit(1, EvvoTor.GRENZWERT_TYP_LESS, 5, 4)
                       .Limit(1, EvvoTor.GRENZWERT_TYP_LESS_OR_EQUAL, 10, 3)
                       .Limit(1, EvvoTor.GRENZWERT_TYP_GREATER, 300, 1)
                       .Limit(1, EvvoTor.GRENZWERT_TYP_GREATER_OR_EQUAL, 200, 2)
                       .Point(2, "NurOben", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_OUTPUT, "°C")
                       .Limit(2, EvvoTor.GRENZWERT_TYP_GREATER, 40, 4)
                       .Point(3, "NurUnten", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INOUT, "%")
                       .Limit(3, EvvoTor.GRENZWERT_TYP_LESS, 100, 1)
                       .Limit(3, EvvoTor.GRENZWERT_TYP_EQUAL, 50, 1)
                       .Point(4, "Prio", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT)
                       .Limit(4, EvvoTor.GRENZWERT_TYP_LESS, 0, 7)
                       .Point(5, "Ohne", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT);

                Assert.Equal(0, project.Run(project.Bue));
                var bnt = project.Bnt();

                // Highest lower and lowest upper limit; the priority of the chosen rows, the higher wins.
                var band = bnt["AI 1"];
                Assert.Equal(new[] { "10", "200", "1.05", "(1,1)", "14120 || WP" },
                    new[] { band["low-limit"], band["high-limit"], band["deadband"], band["limit-enable"], band["notification-class"] });

                // An unused side takes the unit's bound; the deadband is at least 0.5.
                var upper = bnt["AV 2"];
                Assert.Equal(new[] { "-50.0", "40", "0.5", "(0,1)", "14080 || WP" },
                    new[] { upper["low-limit"], upper["high-limit"], upper["deadband"], upper["limit-enable"], upper["notification-class"] });
                var lower = bnt["AV 3"];
                Assert.Equal(new[] { "100", "100.0", "1", "(1,0)", "14160 || WP" },
                    new[] { lower["low-limit"], lower["high-limit"], lower["deadband"], lower["limit-enable"], lower["notification-class"] });
                Assert.Contains("Error: Unerlaubter Grenzwert Typ 3 in GW_ID 7 verwendet", project.Log);

                Assert.Equal("14160 || WP", bnt["AI 4"]["notification-class"]);
                Assert.Contains("Error: infoPkt default Prioritaet verwendet 7", project.Log);

                // Without limits the point does not alarm.
                Assert.False(bnt["AI 5"].ContainsKey("notification-class"));
            }
        }

        [Fact]
        public void DigitalAlarmValueIsInvertedForLessAndGreater()
        {
            using (var project = new TestProject())
            {
                project.Point(1, "Kleiner", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_INPUT).Limit(1, EvvoTor.GRENZWERT_TYP_LESS, 0, 4)
                       .Point(2, "Groesser", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_INPUT).Limit(2, EvvoTor.GRENZWERT_TYP_GREATER, 1, 3)
                       .Point(3, "KleinerGleich", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_INOUT).Limit(3, EvvoTor.GRENZWERT_TYP_LESS_OR_EQUAL, 1, 2)
                       .Point(4, "GroesserGleich", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_OUTPUT).Limit(4, EvvoTor.GRENZWERT_TYP_GREATER_OR_EQUAL, 0, 1)
                       .Point(5, "Unklar", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_INPUT).Limit(5, EvvoTor.GRENZWERT_TYP_GREATER_OR_EQUAL, 2, 1);

                Assert.Equal(0, project.Run(project.Bue));
                var bnt = project.Bnt();

                string[] Alarm(string section) => new[] { bnt[section]["alarm-value"], bnt[section]["active-text"],
                                                          bnt[section]["inactive-text"], bnt[section]["notification-class"] };
                Assert.Equal(new[] { "1", "Normal", "Stoerung", "14080 || WP" }, Alarm("BI 1"));
                Assert.Equal(new[] { "0", "Stoerung", "Normal", "14120 || WP" }, Alarm("BI 2"));
                Assert.Equal(new[] { "1", "Stoerung", "Normal", "14160 || WP" }, Alarm("BV 3"));
                Assert.Equal(new[] { "0", "Normal", "Stoerung", "14160 || WP" }, Alarm("BV 4"));
                // A value other than 0 or 1 is corrected to 0; the texts follow the value as given.
                Assert.Equal(new[] { "0", "Stoerung", "Normal", "14160 || WP" }, Alarm("BI 5"));
                Assert.Contains("Error: Grenzwert(Wert) unklar, (Digital erlaubt 0/1) in GW_ID: 5", project.Log);
            }
        }

        [Fact]
        public void PointsThatCannotBeConvertedReturnTheirErrorCode()
        {
            using (var unknownUse = new TestProject())
            using (var noSymbol = new TestProject())
            {
                unknownUse.Point(1, "Unbenutzt", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_UNUSED);
                noSymbol.Point(1, "Ohne", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_INPUT, symbol: false);

                Assert.Equal(EvvoTor.ERR_EVVOTOR_INFO_UKNOWN_TYPE, unknownUse.Run(unknownUse.Bue));
                Assert.Equal(EvvoTor.ERR_EVVOTOR_INFO_MISSING_FBOX_REFERENZ, noSymbol.Run(noSymbol.Database));

                Assert.Equal("NC 50200", unknownUse.Bnt().Keys.Last());
                Assert.Contains("Error: infoPkt unbehandeltes Feld PCDUSE <0> in IP_ID <1>", unknownUse.Log);
                Assert.Equal("NC 50200", noSymbol.Bnt().Keys.Last());
                Assert.Contains("Error: Symbol Referenz zum infoPkt nicht gefunden IP_ID: 1 Name: Ohne", noSymbol.Log);
            }
        }

        [Fact]
        public void FuplaPatchesNameAndCommentByIdOrByName()
        {
            using (var project = new TestProject())
            {
                project.Point(30, "Alt", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT, bez: "Alter Kommentar")
                       .Point(31, "Pumpe", EvvoTor.TYP_DIGITAL, EvvoTor.PCDUSE_INPUT, bez: "Pumpe alt")
                       .Fupla("30", "Neu", "Neuer Kommentar")
                       .Fupla("Pumpe", "", "Pumpe neu")
                       .Fupla("99", "Keiner", "Kein Punkt");

                project.Run(project.Bue);
                var bnt = project.Bnt();

                Assert.Equal("Neu", bnt["AI 30"]["object-name"]);
                Assert.Equal("Neuer Kommentar || WP", bnt["AI 30"]["description"]);
                Assert.Equal("Pumpe", bnt["BI 31"]["object-name"]);
                Assert.Equal("Pumpe neu || WP", bnt["BI 31"]["description"]);
                Assert.Contains("Error: Fupla ref <99> not found in IP table", project.Log);
            }
        }

        [Fact]
        public void UnitsFileMapsDimensionsAndAMissingOneGivesNoUnits()
        {
            using (var project = new TestProject())
            {
                project.Point(1, "Wind", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT, "m/s")
                       .Point(2, "Laufzeit", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT, "min");

                project.Run(project.Bue);

                var ai = project.Bnt()["AI 1"];
                Assert.Equal(new[] { "no-units", "-9999999.9", "9999999.9" }, new[] { ai["units"], ai["min-pres-value"], ai["max-pres-value"] });
                Assert.Contains("Warning: Unit \"m/s\" not found, default to \"no-units\"", project.Log);
                // A dimension that starts like a bound, "min" for minutes, is read as a dimension.
                Assert.Equal("minutes", project.Bnt()["AI 2"]["units"]);
            }
        }

        [Fact]
        public void OutputsAreRegisteredOnlyWithTheDeviceFileOfTheFolder()
        {
            using (var project = new TestProject(device: false))
            {
                project.Point(1, "Temp", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT);

                Assert.Equal(0, project.Run(project.Bue));

                Assert.True(File.Exists(project.PathOf("Anl_BACnet.bnt")));
                Assert.Contains("Error: <" + project.Bue + "> is not part of the project or SPM is not running", project.Log);
                Assert.Contains("Error: Cannot add <" + project.PathOf("ElveRo.Evvotor.Converter.log") + "> to project", project.Log);
            }
        }

        [Fact]
        public void AnEmptyUstTableIsReportedToTheProjectManager()
        {
            using (var project = new TestProject())
            {
                project.Point(1, "Temp", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT).Execute("DELETE FROM Ust");

                // Started as its own process: the manager's stand-in prints what it receives on that process's output.
                string exe = typeof(Program).Assembly.Location;
                var start = new ProcessStartInfo(exe, "\"" + project.Bue + "\"")
                    { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(exe) };
                using (var process = Process.Start(start))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    Assert.Contains("SPM error: Error 1: " + project.Database + ": :\n", output);
                    Assert.Equal(0, process.ExitCode);
                }
                Assert.DoesNotContain("DE 7", project.Bnt().Keys);
            }
        }

        [Fact]
        public void MissingDatabaseEndsWithStatusMinusOne()
        {
            using (var project = new TestProject())
            {
                string missing = project.PathOf("Fehlt.db3");

                Assert.Equal(-1, project.Run(missing));

                Assert.Contains("CalmeVo error File not found:\n\n" + missing, Assert.Single(project.Shown));
                string[] log = project.Log.TrimEnd().Split('\n');
                Assert.StartsWith("Error: ", log[log.Length - 3]);
                Assert.StartsWith("EvvoTor goes BACnet conversion script finished status=-1", log.Last());
            }
        }
    }
}
