/*
 * Tests the text helpers. TxtReader finds values, properties and sections by 0-based line in an
 * ISO text, and strips comments. The LDFWriter insert methods return a section text and give the
 * line of the next section through an out parameter.
 */
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// The brace in the line comment must not count as a section. The 0-based lines are:
        /// LIN_speed 4, Nodes 5, Node_attributes 9.
        /// </summary>
        const string IsoText =
            "/* an ISO file */\n" +
            "LIN_description_file;\n" +
            "LIN_protocol_version = \"ISO17987:2015\"; // the protocol {\n" +
            "LIN_language_version = \"ISO17987:2015\";\n" +
            "LIN_speed = 19.2 kbps;\n" +
            "Nodes {\n" +
            "  Master: CEM, 5 ms, 0.1 ms;\n" +
            "  Slaves: LSM;\n" +
            "}\n" +
            "Node_attributes {\n" +
            "  LSM {\n" +
            "    configurable_frames { F1; }\n" +
            "  }\n" +
            "}\n";

        [Fact]
        public void TxtReaderFindsSectionsPropertiesAndTexts()
        {
            var txt = new TxtReader(IsoText, new XmlReader(), 0);

            Assert.True(txt.IsValid());
            Assert.Equal("ISO17987:2015", txt.FindMainValue("LIN_protocol_version"));
            Assert.Equal(4, txt.FindMainProperty("LIN_speed"));
            Assert.Equal(5, txt.FindMainSection("Nodes"));
            Assert.Equal(9, txt.FindMainSection("Node_attributes"));
            Assert.Contains("configurable_frames { F1; }", txt.FindSectionText("Node_attributes"));
            // Both comments and the braced part after B are gone, which leaves "A;  B" with two
            // spaces.
            Assert.Equal("A;  B", txt.RemoveComments("A; // comment /* {\n/* block */ B { C; }"));
        }

        [Fact]
        public void LDFWriterGivesSectionTextAndTheLineOfTheNextSection()
        {
            int line;
            string text = LDFWriter.InsertSignalsIso(Ldf.Read(IsoText), out line);

            Assert.Contains(CheckerResources.KeywordLDFSignals, text);
            // 9 is the Node_attributes line of IsoText.
            Assert.Equal(9, line);

            LDFWriter.InsertScheduleTablesIso(Ldf.Read(IsoText), out line);
            // For schedule tables, the returned line is -1 on this text.
            Assert.Equal(-1, line);

            text = LDFWriter.InsertNodeAttributes21(Ldf.Read(IsoText), out line);
            // The returned text carries the version "2.1" and no <LIN_protocol_version>
            // placeholder.
            Assert.Contains("\"2.1\"", text);
            Assert.DoesNotContain("<LIN_protocol_version>", text);
        }
    }
}
