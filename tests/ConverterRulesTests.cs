using System;
using System.Collections;
using System.IO;
using Xunit;

namespace ObroVik.Installer.Tests
{
    public class ConverterRulesTests
    {
        /// <summary>A missing .vdproj converts to nothing; a project type other than setup or merge module throws.</summary>
        [Fact]
        public void ErrorPaths()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vdproj-" + Guid.NewGuid().ToString("N"));
            using (var converter = new VDProjToWiXConverter(Path.Combine(dir, "Missing.vdproj"), "Missing_wix", new SortedList(), 12))
                Assert.Equal(string.Empty, converter.Convert());
            Assert.False(Directory.Exists(dir));

            var e = Assert.Throws<ApplicationException>(() => Conversion.Run("Rules", "Cab.vdproj"));
            Assert.Equal("Unsupported project type.", e.Message);
        }

        /// <summary>
        /// Values keep what follows the first colon, trimmed; "_" and 32 hex digits become an upper-case GUID
        /// (first three groups byte-swapped) with underscores, alike in keys and in values (lower case too);
        /// other lengths and non-hex text stay as they are.
        /// </summary>
        [Fact]
        public void ValueAndGuidNormalization()
        {
            var c = Conversion.Run("Rules", "Normalize.vdproj");
            Assert.Equal("Demo: Tools", c.Node("/w:Wix/w:Product").GetAttribute("Name"));
            foreach (string id in new[] { "_33221100_5544_7766_8899_AABBCCDDEEFF", "_00112233445566778899AABBCCDDEEFG", "_00112233" })
                c.Node("//w:Directory[@Id='TARGETDIR']/w:Component/w:File[@Id='" + id + "']");
        }
    }
}
