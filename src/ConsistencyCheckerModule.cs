/*
 * Runs the LIN consistency checks on one LDF file outside an editor and turns the findings into
 * one text and one numeric result. CreateLINConsistencyChecker pairs a ConsistencyChecker with a
 * LINCheckBuilder. GetCheckResult then sets the file as source, runs the enabled checks, reads the
 * findings sorted by check UID and closes the reader. The source must be set before RunChecks,
 * which throws when no source has been set.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
    public class ConsistencyCheckerModule
    {
        /// <summary>
        /// Only static members are offered; the private constructor prevents instances.
        /// </summary>
        private ConsistencyCheckerModule() { }

        public static IConsistencyChecker CreateLINConsistencyChecker(bool isReadOnly)
        {
            IConsistencyChecker checker = new ConsistencyChecker(new LINCheckBuilder(), isReadOnly);
            return checker;
        }


        #region Usage of Consistency Checker outside an editor

        /// <summary>
        /// Applies the consistency checks to the given input file
        /// </summary>
        /// <param name="fileName">The LDF file to be checked</param>
        /// <param name="errors">Found error/warning messages (if any)</param>
        /// <returns>Check result (successful = 0)</returns>
        public static int GetCheckResult(string fileName, out string errors)
        {
            // Stays Success unless a finding that is not skipped exists. A file whose reader does
            // not initialize has its findings cleared by RunChecks and so returns Success with an
            // empty text.
            int checkresult = (int)ResultStates.Success;
            errors = string.Empty;
            IList<ILINCheckError> allErrors;

            StringBuilder errMsgs = new StringBuilder();

            IConsistencyChecker checker = CreateLINConsistencyChecker(true);
            checker.SetSourceData(fileName);
            // The boolean result is not used; the outcome comes only from the findings read below.
            checker.RunChecks();

            if (checker.GetCheckResults(out allErrors))
            {
                if (allErrors != null && allErrors.Count > 0)
                {
                    #region Output Gen: Construct error string
                    bool unexecutedChecks = false;
                    foreach (ILINCheckError error in allErrors)
                    {
                        // Skipped findings produce no message line and leave the result unchanged;
                        // they only add the single trailer sentence after the loop.
                        if (error.Severity == errorSeverity.skipped)
                        {
                            unexecutedChecks = true;
                            continue;
                        }

                        /* set out error code to warning */
                        if (checkresult < (int)ResultStates.Warning)
                            checkresult = (int)ResultStates.Warning;

                        /* add newline if errMsgs isn't empty anymore */
                        if (errMsgs.Length > 0)
                            errMsgs.Append(Environment.NewLine);

                        /* append message Text */
                        errMsgs.Append("LIN CC > ");
                        if (error.Line >= 0)
                        {
                            errMsgs.Append("line: ");
                            errMsgs.Append(error.Line);
                            errMsgs.Append(", ");
                        }
                        if (!string.IsNullOrWhiteSpace(error.ErrorSource))
                        {
                            errMsgs.Append(error.ErrorSource);
                            errMsgs.Append(", ");
                        }
                        if (!string.IsNullOrWhiteSpace(error.Description))
                        {
                            errMsgs.Append(error.Description);
                        }
                        // The result is raised only when it is below the target state, so each
                        // finding can lift it to Warning and an error finding can lift it to
                        // Error.
                        if ((error.Severity == errorSeverity.error) && (checkresult < (int)ResultStates.Error))
                            checkresult = (int)ResultStates.Error;
                    }

                    // When every finding was skipped the text is still empty here, so the output
                    // then starts with a newline before the trailer.
                    if (unexecutedChecks == true)
                    {
                        errMsgs.Append(Environment.NewLine);
                        errMsgs.Append("LIN CC > ");
                        errMsgs.Append("Several checks could not be executed because preconditional checks failed");
                    }
                    #endregion Gen
                }
                errors = errMsgs.ToString();
            }
            checker.Close();

            return checkresult;
        }

        #endregion Usage of Consistency Checker outside an editor
    }
}
