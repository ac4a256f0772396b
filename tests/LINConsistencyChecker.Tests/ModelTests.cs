/*
 * Tests the Container model that LDFReader builds. Properties carry a value and a 0-based line,
 * and nested containers are found by name and optionally by occurrence. Text contains a comment
 * holding a comma and a block comment spanning two lines, and neither may shift values or line
 * numbers.
 */
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// The 0-based lines are: version 1, S1 3, the F2 entry 12, the second F1 slot 20. The
        /// second F1 slot has no semicolon.
        /// </summary>
        const string Text =
            "LIN_description_file;\n" +
            "LIN_protocol_version = \"2.1\"; // a comment, with a comma\n" +
            "Signals {\n" +
            "  S1: 16, {0, 0}, CEM, LSM;\n" +
            "}\n" +
            "/* a block\n   comment */\n" +
            "Node_attributes {\n" +
            "  LSM {\n" +
            "    product_id = 0x1E, 0x1, 0;\n" +
            "    configurable_frames {\n" +
            "      F1 = 0x1001;\n" +
            "      F2;\n" +
            "    }\n" +
            "  }\n" +
            "}\n" +
            "Schedule_tables {\n" +
            "  T1 {\n" +
            "    F1 delay 10 ms;\n" +
            "    AssignNAD { LSM } delay 20 ms;\n" +
            "    F1 delay 10 ms\n" +
            "  }\n" +
            "}\n";

        [Fact]
        public void ModelGivesNamesValuesLinesAndTexts()
        {
            Container model = Ldf.Read(Text).Model;

            // A property written without "=" has an empty value.
            Assert.Equal(string.Empty, model.FindProperty("LIN_description_file").Value);
            Container.Prop version = model.FindProperty("LIN_protocol_version");
            Assert.Equal("2.1", version.Value);
            Assert.Equal(1, version.Line);

            Container signal = model.FindContainer("Signals").FindContainer("S1");
            Assert.Equal(3, signal.Line);
            // The S1 entry splits into its size 16, its initial value without braces ("0, 0"), and
            // its publisher CEM.
            Assert.Equal("16", signal.FindProperty(CheckerResources.KeywordLINSignalSize).Value);
            Assert.Equal("0, 0", signal.FindProperty(CheckerResources.KeywordLINInitValue).Value);
            Assert.Equal("CEM", signal.FindProperty(CheckerResources.KeywordLINPublishedBy).Value);

            Container slave = model.FindContainer("Node_attributes").FindContainer("LSM");
            // A value keeps its inner commas.
            Assert.Equal("0x1E, 0x1, 0", slave.FindProperty("product_id").Value);
            Container frames = slave.FindContainer("configurable_frames");
            Assert.Equal(2, frames.Props.Count);
            Assert.Equal("0x1001", frames.Props[0].Value);
            Assert.Equal(string.Empty, frames.Props[1].Value);
            Assert.Equal(12, frames.Props[1].Line);

            Container table = model.FindContainer("Schedule_tables").FindContainer("T1");
            Container assignNad = table.FindContainer("AssignNAD");
            Assert.True(assignNad.IsValid());
            // The container text keeps the spaces inside the braces.
            Assert.Equal(" LSM ", assignNad.GetText());
            Assert.Equal(20, table.FindContainer("F1", 2).Line);
            Assert.False(table.FindContainer("F1", 2).IsValid());
            Assert.Null(table.FindContainer("F1", 3));
        }
    }
}
