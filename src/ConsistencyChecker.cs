using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Main engine of the LIN Consistency Checker
    /// </summary>
    internal class ConsistencyChecker : IConsistencyChecker
    {
        #region Attributes

        /// <summary>
        /// Current version status of the Consistency Checker
        /// </summary>
        public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }

        /// <summary>
        /// LDF reader containing all information about an ldf file
        /// </summary>
        private LDFReader ldfReader;

        /// <summary>
        /// Building the LIN check objects.
        /// </summary>
        private CheckBuilderBase checkBuilder;

        /// <summary>
        /// Container to store all collected errors and warnings from a check operation
        /// </summary>
        private List<ILINCheckError> errorList = new List<ILINCheckError>();

        /// <summary>
        /// Duration of the last run (all checks)
        /// </summary>
        private int lastRunTime;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Current LDF reader (structured model)
        /// </summary>
        public LDFReader LdfReader { get { return ldfReader; } }

        /// <summary>
        /// CheckBuilder
        /// </summary>
        public ILINCheckBuilder CheckBuilder { get { return checkBuilder; } }

        /// <summary>
        /// Duration of the last run (all checks)
        /// </summary>
        public int Runtime { get { return lastRunTime; } }

        #endregion Properties

        #region Events

        /// <summary>
        /// Event: signal that a check process has finished
        /// </summary>
        public event PercentageEventArgs SingleCheckFinished;

        /// <summary>
        /// Event: LIN checker user control has been instantiated
        /// </summary>
        public event EmptyEventArgs CheckerControlFetched;
        
        #endregion Events

        /// <summary>
        /// Initialization of a new consistency checker object
        /// </summary>
        public ConsistencyChecker(CheckBuilderBase checkBuilder, bool isReadOnly)
        {
            // isReadOnly is not stored or used here.
            this.checkBuilder = checkBuilder;
        }

        /// <summary>
        /// Sets the source ldf file (the current model).
        /// </summary>
        public void SetSourceData(string file)
        {
            // Loads the file and resets the builder so check objects are rebuilt for the new
            // reader.
            ldfReader = new LDFReader(file, GetWorkingDir(), "en");
            checkBuilder.SetReader(ldfReader);
            checkBuilder.IsInitialized = false;
        }

        public void SetSourceData(Stream fileStream)
        {
            ldfReader = new LDFReader(fileStream, GetWorkingDir(), "en");
            checkBuilder.SetReader(ldfReader);
            checkBuilder.IsInitialized = false;
        }

        /// <summary>
        /// Applies all registered check to the current source file
        /// </summary>
        /// <returns>indicates if the checks have run successfully or not</returns>
        public bool RunChecks()
        {
            Stopwatch runTime = new Stopwatch();
            runTime.Start();

            // Running before a source is set is a usage error; an uninitialized reader only
            // returns false.
            if (ldfReader == null)
            {
                throw new ApplicationException(CheckerResources.ExSourceNotSet);
            }

            bool allChecksSucceeded = true;

            // Each run replaces the findings of the previous one, also a run that cannot start.
            errorList.Clear();

            if (!ldfReader.IsInitialized)
            {
                return false;
            }

            List<LINCheckBase> checkList;
            // The builder may add its own entries to the error list while building.
            checkBuilder.BuildCheckObjects(out checkList, ref errorList);

            uint executedChecks = 0;
            uint failedChecks = 0; // errors (not warnings)
            // Only enabled checks are counted so progress reaches 100 with the enabled count; e.g.
            // 3 of 4 enabled checks gives 33, 66, 100.
            int allChecks = checkList.FindAll(check => check.isEnabled).Count;

            foreach (LINCheckBase check in checkList)
            {
                if (!check.isEnabled)
                {
                    continue;
                }

                bool success = RunSingleCheck(check, errorList);

                allChecksSucceeded &= success;
                ++executedChecks;

                if (!success)
                {
                    ++failedChecks;
                }

                // signal progress, if requested
                if (SingleCheckFinished != null)
                    SingleCheckFinished((int)(executedChecks * 100 / allChecks));
            }

            runTime.Stop();
            lastRunTime = (int)runTime.ElapsedMilliseconds;

            // Print runtimes in ascending order
            PrintRunTimes(checkList);

            return allChecksSucceeded;
        }

        /// <summary>
        /// Applies a single check to the current source file
        /// </summary>
        /// <param name="checkObject">check object which will be processed</param>
        /// <param name="outputErrorList">list which will be filled with errors and warnings</param>
        /// <returns>indicates if the checks has run successfully or not</returns>
        public bool RunSingleCheck(LINCheckBase checkObject, List<ILINCheckError> outputErrorList)
        {
            if (!ldfReader.IsInitialized)
            {
                return false;
            }

            return checkObject.RunCheck(ldfReader, ref outputErrorList);
        }

        /// <summary>
        /// Applies a single check to the current source file
        /// </summary>
        /// <param name="checkUid">UID of the check object which will be processed</param>
        /// <param name="outputErrorList">list which will be filled with errors and warnings</param>
        /// <returns>indicates if the checks has run successfully or not</returns>
        public bool RunSingleCheck(uint checkUid, List<ILINCheckError> outputErrorList)
        {
            if (!ldfReader.IsInitialized)
            {
                return false;
            }

            // Building on demand lets a single check run without a prior full RunChecks.
            if (!checkBuilder.IsInitialized)
            {
                List<LINCheckBase> dynList = new List<LINCheckBase>();
                checkBuilder.BuildCheckObjects(out dynList, ref outputErrorList);
            }

            return checkBuilder.GetCheckById(checkUid).RunCheck(ldfReader, ref outputErrorList);
        }

        /// <summary>
        /// Receive all detected errors (and warnings)
        /// </summary>
        public bool GetCheckResults(out IList<ILINCheckError> errors)
        {
            if (errorList != null)
            {
                errors = SortedErrorList();
                return true;
            }
            else
            {
                errors = null;
                return false;
            }
        }

        /// <summary>
        /// Reset all data
        /// </summary>
        public void Reset()
        {
            errorList.Clear();

            if (ldfReader != null)
            {
                ldfReader.Clear();
            }
        }

        /// <summary>
        /// Close current connection to the ldf file
        /// </summary>
        public void Close()
        {
            if (ldfReader != null)
            {
                ldfReader.Close();
            }
        }

        /// <summary>
        /// Get the working directory
        /// </summary>
        private string GetWorkingDir()
        {
            Assembly assemb = Assembly.GetExecutingAssembly();
            // With shadow copying, Location points into the shadow cache, so CodeBase is used to
            // reach the real install folder.
            if (AppDomain.CurrentDomain.ShadowCopyFiles == true)
            {
                Uri codeBaseUri = new Uri(assemb.CodeBase);
                return Path.GetDirectoryName(codeBaseUri.LocalPath);
            }
            else
            {
                return Path.GetDirectoryName(assemb.Location);
            }
        }

        #region Debug outputs

        /// <summary>
        /// Orders the checks by their execution time (debug builds only)
        /// </summary>
        [Conditional("DEBUG")]
        private void PrintRunTimes(List<LINCheckBase> checks)
        {
            SortedDictionary<int, List<uint>> orderedChecks = new SortedDictionary<int, List<uint>>();

            foreach (LINCheckBase check in checks)
            {
                if (!orderedChecks.ContainsKey(check.ExecutionTime))
                    orderedChecks.Add(check.ExecutionTime, new List<uint>());
                orderedChecks[check.ExecutionTime].Add(check.UId);
            }
            foreach (KeyValuePair<int, List<uint>> kvp in orderedChecks)
            {
                if (kvp.Key > 0)
                {
                    foreach (uint u in kvp.Value)
                    {
                    }
                }
            }
        }

        #endregion Debug outputs

        #region Get Error Lists

        /// <summary>
        /// Groups findings by source check UID in ascending order while keeping each check's own
        /// submission order.
        /// </summary>
        private IList<ILINCheckError> SortedErrorList()
        {
            Dictionary<uint, List<ILINCheckError>> orderedErrors = new Dictionary<uint, List<ILINCheckError>>(50);
            List<uint> orderUIds = new List<uint>(50);
            List<ILINCheckError>.Enumerator enumErr = errorList.GetEnumerator();
            uint lastUId = 0;
            List<ILINCheckError> runErrors = new List<ILINCheckError>();
            while (enumErr.MoveNext())
            {
                uint actUid = enumErr.Current.SourceCheckUid;
                // A run of findings is closed as a group whenever the UID changes, and the zero
                // UID check keeps the first finding from being closed as a group.
                if (lastUId != actUid && lastUId != 0)
                {
                    // A UID already recorded that appears again after another adds this run to
                    // its group.
                    if (orderedErrors.ContainsKey(lastUId))
                        orderedErrors[lastUId].AddRange(runErrors);
                    else
                    {
                        orderedErrors.Add(lastUId, new List<ILINCheckError>(runErrors));
                        orderUIds.Add(lastUId);
                    }
                    runErrors = new List<ILINCheckError>();
                }
                lastUId = actUid;
                runErrors.Add(enumErr.Current);
            }
            if (runErrors.Count > 0 && orderedErrors.ContainsKey(lastUId))
                orderedErrors[lastUId].AddRange(runErrors);
            else if (runErrors.Count > 0)
            {
                orderedErrors.Add(lastUId, new List<ILINCheckError>(runErrors));
                orderUIds.Add(lastUId);
            }

            orderUIds.Sort();

            List<ILINCheckError> retErrors = new List<ILINCheckError>(errorList.Count);

            foreach (uint uid in orderUIds)
            {
                retErrors.AddRange(orderedErrors[uid]);
            }

            return retErrors;
        }
        #endregion
    }
}
