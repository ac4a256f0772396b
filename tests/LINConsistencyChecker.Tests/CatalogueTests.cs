/*
 * Tests the static catalogue behind the checker. It reads the string resources by reflection, and
 * uses XmlReader to look up keywords, checks and definition lists. It also covers keyword validity
 * per protocol version and how protocol versions rank and correspond. Each test builds its own
 * reader or calls static methods, so the tests share only the version constants.
 */
using System.Linq;
using System.Reflection;
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    public class CatalogueTests
    {
        /// <summary>
        /// These version strings are passed as protocol versions, the same way as plain numbers
        /// such as "2.1".
        /// </summary>
        const string J2602 = "J2602_1_1.0";
        const string Iso = "ISO17987:2015";
        const string Oem = "OEM variant";

        [Fact]
        public void EveryResourceHasAValueAndTheCatalogueLoads()
        {
            // Reads the static non-public string properties of CheckerResources.
            var properties = typeof(CheckerResources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).ToList();
            // The count of 212 is pinned, so adding or removing a resource string means updating
            // this number.
            Assert.Equal(212, properties.Count);
            // GetValue(null) works here because the properties are static.
            Assert.All(properties, p => Assert.NotNull(p.GetValue(null)));

            var xml = new XmlReader();
            Assert.Contains(xml.Keywords, k => k.Name == CheckerResources.KeywordLDFNodeAttributes && k.Type == XmlReader.KeywordType.Section);
            // Samples check ids across several ranges. If a lookup gives null, the ?. yields null
            // text and the assertion fails.
            foreach (int id in new[] { 0, 10, 20, 21, 30, 101, 108, 201, 206, 301, 306, 401, 406 })
            {
                Assert.False(string.IsNullOrEmpty(xml.GetCheckByID(id)?.Text));
            }
            Assert.NotNull(xml.GetDefinitionListByName(CheckerResources.KeywordLDFSpeed));
            Assert.NotNull(xml.GetDefinitionListByName(CheckerResources.DefinitionNameP2minAsOf21));
        }

        [Fact]
        public void KeywordValidityDependsOnProtocolVersion()
        {
            var xml = new XmlReader();
            Assert.True(xml.IsValidKeyword("Channel_name", "2.1"));
            Assert.False(xml.IsValidKeyword("Channel_name", "2.0"));
            Assert.True(xml.IsValidKeyword(CheckerResources.KeywordLDFDiagnosticAddresses, Oem));
            Assert.False(xml.IsValidKeyword(CheckerResources.KeywordLDFDiagnosticAddresses, Iso));
        }

        [Fact]
        public void ConfigurableFramesAreMandatoryExceptForJ2602()
        {
            // The reader is built on a path that does not exist, and the test relies on
            // construction not throwing.
            var ldf = new LDFReader("/nonexistent.ldf", null, "en");
            string name = CheckerResources.KeywordLDFConfigurableFrames;
            // With true, the keyword is valid for 2.1 but not for J2602. With false, it is valid
            // for J2602 but not for 1.3.
            Assert.True(LINFormat.IsValidKeyword(name, ldf, "2.1", true));
            Assert.False(LINFormat.IsValidKeyword(name, ldf, J2602, true));
            Assert.True(LINFormat.IsValidKeyword(name, ldf, J2602, false));
            Assert.False(LINFormat.IsValidKeyword(name, ldf, "1.3", false));
        }

        [Fact]
        public void DefinitionsReadAsListAndRange()
        {
            var xml = new XmlReader();
            // A definition constraint comes back either as a comma-separated list or as a "min -
            // max" range.
            Assert.Equal("98, 102, 106, 108", xml.GetConstraintByName(CheckerResources.DefinitionNADWithOnly8));
            Assert.Equal("1 - 125", xml.GetConstraintByName(CheckerResources.DefinitionNameNADGeneral));
            Assert.EndsWith(", " + Oem, xml.GetConstraintByName(CheckerResources.DefinitionNameValidProtocolVersions));
        }

        [Fact]
        public void VersionsRankAndCorrespond()
        {
            // These asserts fix the relative ranking of ISO, 2.2, 2.1, J2602, 2.0 and the OEM
            // variant, so any change to that order breaks them.
            Assert.True(CheckerDatabase.IsHigherThanSpecificProtocolVersion(Iso, "2.2"));
            Assert.True(CheckerDatabase.IsHigherThanSpecificProtocolVersion("2.1", J2602));
            Assert.False(CheckerDatabase.IsHigherThanSpecificProtocolVersion(J2602, "2.0"));
            Assert.True(CheckerDatabase.IsHigherThanSpecificProtocolVersion("2.0", Oem));
            Assert.False(CheckerDatabase.IsHigherThanSpecificProtocolVersion(Oem, "1.3"));

            // Both J2602 names correspond to each other, and 1.3 corresponds to the OEM variant
            // while 2.0 does not.
            Assert.True(LINFormat.AreCorrespondingVersions("J2602_3_1.0", J2602));
            Assert.True(LINFormat.AreCorrespondingVersions("1.3", Oem));
            Assert.False(LINFormat.AreCorrespondingVersions("2.0", Oem));
        }
    }
}
