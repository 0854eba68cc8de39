using System.IO;
using ElveRo.Evvotor.Converter;
using Xunit;

namespace CalmeVo.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void WithoutArgumentsPrintsUsageAndShowsAboutBox()
        {
            var console = new StringWriter();
            var saved = System.Console.Out;
            System.Console.SetOut(console);
            int result = 0;
            try
            {
                var shown = Dialogs.Close(() => result = Program.Main(new string[0]));

                string about = Assert.Single(shown);
                Assert.StartsWith("AboutBox1: About CalmeVo", about);
                Assert.Contains("Version 1.0.0.0", about);
            }
            finally
            {
                System.Console.SetOut(saved);
            }
            Assert.Equal(-1, result);
            Assert.Contains("Invalid command line", console.ToString());
            Assert.Contains("Usage: CalmeVo file [PG5=14xxx or 20xxx] [P1=1 or 0]", console.ToString());
        }
    }
}
