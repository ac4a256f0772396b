/*
 * Runs the whole checker on the test LDF files in two ways: through the static GetCheckResult,
 * which returns a result state and a findings text, and through an IConsistencyChecker session.
 * Faulty inputs are made by replacing one piece of a clean file's text and writing the result to
 * the temp directory. The session test follows a call order: set the source, run, read the
 * results, run a single check, reset, and close.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    public class CheckerTests
    {
        /// <summary>
        /// Every clean file must give an empty findings text and Success.
        /// </summary>
        [Theory]
        [InlineData("lin13.ldf")]
        [InlineData("lin20.ldf")]
        [InlineData("lin21.ldf")]
        [InlineData("lin22.ldf")]
        [InlineData("j2602.ldf")]
        [InlineData("iso.ldf")]
        public void CleanFileGivesNoFinding(string name)
        {
            string errors;
            int result = ConsistencyCheckerModule.GetCheckResult(Ldf.Path(name), out errors);
            Assert.Equal(string.Empty, errors);
            Assert.Equal((int)ResultStates.Success, result);
        }

        [Fact]
        public void ModuleReportsFindingsWithTheirLines()
        {
            string errors;
            // A missing file gives Error, and the text names the file followed by the not-found
            // description.
            Assert.Equal((int)ResultStates.Error, ConsistencyCheckerModule.GetCheckResult(Ldf.Path("missing.ldf"), out errors));
            Assert.StartsWith("LIN CC > ", errors);
            Assert.Contains("missing.ldf, " + CheckerResources.ErrorDescBasicFileNotFound, errors);

            string faulty = Path.Combine(Path.GetTempPath(), "faulty.ldf");
            // A speed of 25 kbps is outside the catalogue range, which gives Warning rather than
            // Error. The message leads with the line and the keyword.
            File.WriteAllText(faulty, File.ReadAllText(Ldf.Path("lin21.ldf")).Replace("LIN_speed = 19.2 kbps;", "LIN_speed = 25 kbps;"));
            Assert.Equal((int)ResultStates.Warning, ConsistencyCheckerModule.GetCheckResult(faulty, out errors));
            Assert.StartsWith("LIN CC > line: 3, LIN_speed, ", errors);
        }

        [Fact]
        public void SessionRunsReportsAndResets()
        {
            IConsistencyChecker checker = ConsistencyCheckerModule.CreateLINConsistencyChecker(false);
            var progress = new List<int>();
            // One progress event fires per check, and the last one reports 100.
            checker.SingleCheckFinished += percent => progress.Add(percent);

            // SetSourceData accepts a stream here and a path further down.
            checker.SetSourceData(new MemoryStream(File.ReadAllBytes(Ldf.Path("lin20.ldf"))));
            Assert.True(checker.RunChecks());
            Assert.Equal(100, progress.Last());
            Assert.Equal(checker.CheckBuilder.CheckCount, progress.Count);

            string faulty = Path.Combine(Path.GetTempPath(), "frame-id-twice.ldf");
            // Giving CEM_Dim the ID 0x10 duplicates another frame's ID, so RunChecks returns
            // false.
            File.WriteAllText(faulty, File.ReadAllText(Ldf.Path("lin21.ldf")).Replace("CEM_Dim: 0x11,", "CEM_Dim: 0x10,"));
            checker.SetSourceData(faulty);
            Assert.False(checker.RunChecks());
            IList<ILINCheckError> errors;
            Assert.True(checker.GetCheckResults(out errors));
            Assert.NotEmpty(errors);
            // The results must come back sorted by SourceCheckUid in ascending order.
            Assert.Equal(errors.Select(e => e.SourceCheckUid).OrderBy(u => u), errors.Select(e => e.SourceCheckUid));

            var single = new List<ILINCheckError>();
            // RunSingleCheck returns false when it finds something, and it adds only findings of
            // check 203 to the list it is given.
            Assert.False(checker.RunSingleCheck(203, single));
            Assert.All(single, e => Assert.Equal(203u, e.SourceCheckUid));
            Assert.NotEmpty(single);

            // After Reset, GetCheckResults still succeeds but the list is empty, and RunChecks
            // returns false.
            checker.Reset();
            Assert.True(checker.GetCheckResults(out errors));
            Assert.Empty(errors);
            Assert.False(checker.RunChecks());
            checker.Close();
        }
    }
}
