using System.IO;
using ElveRo.Evvotor.Converter;
using Xunit;

namespace CalmeVo.Tests
{
    public class ScriptEngineTests
    {
        [Fact]
        public void CompilesTheFileAndRunsAPublicStaticMethod()
        {
            string file = Path.Combine(Path.GetTempPath(), "calmevo-script-" + System.Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(file, "public class Script { public static int Add(int a, int b) { return a + b; } }");
            try
            {
                var engine = new CScriptEngine(file);

                Assert.Equal(42, engine.Run("Script", "Add", new object[] { 40, 2 }));
                Assert.Equal(-1, engine.Run("Missing", "Add", new object[] { 40, 2 }));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
