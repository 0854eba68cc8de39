using System.IO;
using ElveRo.Evvotor.Converter;
using Xunit;

namespace CalmeVo.Tests
{
    public class P1Tests
    {
        [Fact]
        public void WritesSymbolAndSourceFilesForThePointsOfTheOtherSubsystems()
        {
            using (var project = new TestProject())
            {
                project.Point(10, "Eigen", EvvoTor.TYP_ANALOG, EvvoTor.PCDUSE_INPUT)
                       .SubSys(2, 100000, 100099, "P1 Zaehler")
                       .Point(100001, "Leistung", EvvoTor.TYP_P1_ANALOG_IMP, 0, bez: "Leistung", symbol: false)
                       .Point(100003, "Schalter", EvvoTor.TYP_P1_DIGITAL_IMP, 0, bez: "Schalter", symbol: false)
                       .Point(100005, "Zaehler", EvvoTor.TYP_P1_COUNTER, 0, bez: "Zaehler", symbol: false);
                File.WriteAllText(project.PathOf("P1_IP_Symbol.sy5"), "P1.ID_00100001.Value PEQU R\t;Alter Kommentar\n");

                Assert.Equal(1, project.Run(project.Database, "P1=1"));

                string symbols = File.ReadAllText(project.PathOf("P1_IP_Symbol.sy5"));
                Assert.Contains("P1.ID_00100001.Value PEQU R\t;Alter Kommentar\n", symbols);
                Assert.Contains("P1.ID_00100003.Value PEQU F\t;Schalter\n", symbols);
                Assert.Contains("P1.ID_00100005.Value PEQU C\t;Zaehler\n", symbols);
                Assert.Contains("P1.SubSysState_00000002 PEQU R := 1\t;P1 Zaehler\n", symbols);
                Assert.DoesNotContain("ID_00000010", symbols);
                string source = File.ReadAllText(project.PathOf("P1_IP_Table.src"));
                Assert.Contains("DB P1.ID_SubSysTable [2*4] 00000001, 00000001, 00099999, P1.SubSysState_00000001,\n" +
                                "               00000002, 00100000, 00100099, P1.SubSysState_00000002\n", source);
                Assert.Contains("P1.ID_Table_Size PEQU 3\t", source);
                Assert.EndsWith("P1.ID_00100005.StatusFlags, 0, 0, 0, 0, 0\n", source);

                Assert.Empty(project.Shown);
                Assert.DoesNotContain("Error:", File.ReadAllText(project.PathOf("ElveRo.Evvotor.P1Converter.log")));
            }
        }

        [Fact]
        public void PointTypesOutsideOneToFiveAreLeftOutAndCounted()
        {
            using (var project = new TestProject())
            {
                project.SubSys(2, 100000, 100099, "P1")
                       .Point(100002, "Ausgang", EvvoTor.TYP_P1_ANALOG_OUT, 0, symbol: false)
                       .Point(100007, "Falsch", 7, 0, symbol: false)
                       .Point(100008, "", 0, 0, symbol: false);

                Assert.Equal(1, project.Run(project.Database, "P1=1"));

                string symbols = File.ReadAllText(project.PathOf("P1_IP_Symbol.sy5"));
                Assert.Contains("P1.ID_00100002.Value PEQU R\t;Punkt\n", symbols);
                Assert.DoesNotContain("ID_00100007", symbols);
                Assert.DoesNotContain("ID_00100008", symbols);
                string log = File.ReadAllText(project.PathOf("ElveRo.Evvotor.P1Converter.log"));
                Assert.Contains("Error: Invalid IP type (7) for IPID=100007", log);
                Assert.Contains("Found 2 errors during the convertion", Assert.Single(project.Shown));
            }
        }

        [Fact]
        public void WithoutUsablePointsNothingIsWritten()
        {
            using (var project = new TestProject())
            {
                project.SubSys(2, 100000, 100099, "P1").Point(100007, "Falsch", 7, 0, symbol: false);

                Assert.Equal(0, project.Run(project.Database, "P1=1"));

                Assert.False(File.Exists(project.PathOf("P1_IP_Symbol.sy5")));
                Assert.False(File.Exists(project.PathOf("P1_IP_Table.src")));
                Assert.Contains("Error: No ip found in " + project.Database,
                    File.ReadAllText(project.PathOf("ElveRo.Evvotor.P1Converter.log")));
                Assert.Contains("Found 2 errors during the convertion", Assert.Single(project.Shown));
            }
        }
    }
}
