/*
 * Checks IniFile starting from a path that does not exist yet. Section names match without regard
 * to case, so the fourth write replaces the first while the file keeps the first spelling. Missing
 * keys and missing files give the default, and sections keep the order in which they were first
 * written.
 */
using System.IO;
using QuariRo.Common.AndromedaConfig;
using Xunit;

namespace QuariRo.Tests.Common
{
    public class IniFileTests
    {
        [Fact]
        public void WrittenValuesAreReadBackAndMissingKeysGiveTheDefault()
        {
            string path = Path.GetTempFileName();
            // GetTempFileName creates the file; deleting it makes the first write start from
            // nothing.
            File.Delete(path);
            var ini = new IniFile(path);

            ini.IniWriteValue("Conversion table", "055", "R305");
            ini.IniWriteValue("Other", "055", "X");
            ini.IniWriteValue("Conversion table", "057", "E602");
            ini.IniWriteValue("conversion TABLE", "055", "R306");

            Assert.Equal("R306", ini.IniReadValue("Conversion table", "055", "d"));
            Assert.Equal("E602", ini.IniReadValue("Conversion table", "057", "d"));
            Assert.Equal("X", ini.IniReadValue("Other", "055", "d"));
            Assert.Equal("d", ini.IniReadValue("Conversion table", "058", "d"));
            Assert.Equal("d", new IniFile(path + ".none").IniReadValue("Conversion table", "055", "d"));
            Assert.Equal(new[] { "[Conversion table]", "055=R306", "057=E602", "[Other]", "055=X" }, File.ReadAllLines(path));
            File.Delete(path);
        }
    }
}
