using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    /// <summary>
    /// The test files, and a checker run on a file with one change made to its text.
    /// </summary>
    static class Ldf
    {
        public static string Path(string name)
        {
            return System.IO.Path.Combine(AppContext.BaseDirectory, "Files", name);
        }

        /// <summary>
        /// A reader on an LDF text.
        /// </summary>
        public static LDFReader Read(string text)
        {
            return new LDFReader(new MemoryStream(Encoding.UTF8.GetBytes(text)), null, "en");
        }

        /// <summary>
        /// Runs every check on the file with each pair (old text, new text) replaced once.
        /// </summary>
        public static IList<ILINCheckError> Check(string name, params string[] replacements)
        {
            string text = File.ReadAllText(Path(name));
            for (int i = 0; i + 1 < replacements.Length; i += 2)
            {
                int at = text.IndexOf(replacements[i], StringComparison.Ordinal);
                Assert.True(at >= 0, replacements[i]);
                text = text.Substring(0, at) + replacements[i + 1] + text.Substring(at + replacements[i].Length);
            }
            IConsistencyChecker checker = ConsistencyCheckerModule.CreateLINConsistencyChecker(true);
            checker.SetSourceData(new MemoryStream(Encoding.UTF8.GetBytes(text)));
            checker.RunChecks();
            IList<ILINCheckError> errors;
            checker.GetCheckResults(out errors);
            checker.Close();
            return errors;
        }

        /// <summary>
        /// Asserts that check uid reported a finding of that severity on that 0-based line.
        /// </summary>
        public static void AssertFinding(IList<ILINCheckError> errors, uint uid, int line, errorSeverity severity = errorSeverity.warning)
        {
            Assert.True(errors.Any(e => e.SourceCheckUid == uid && e.Line == line && e.Severity == severity),
                string.Format("no {0} of check {1} on line {2} in:\n{3}", severity, uid, line,
                    string.Join("\n", errors.Select(e => string.Format("{0} {1} line {2}: {3}, {4}", e.SourceCheckUid, e.Severity, e.Line, e.ErrorSource, e.Description)))));
        }
    }
}
