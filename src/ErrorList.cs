/*
 * Holds one finding of a check, and orders findings by the UID of the check that produced them.
 * The line, severity and texts are stored in the finding itself. CheckType, SourceCheckUid and
 * SourceCheckExecutionTime are read from the source check on every access, so they show its
 * current values.
 */
using System;
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
    // Compares two errors by the UID of their source check.
    class ErrorComparer : System.Collections.Generic.IComparer<ILINCheckError>
    {
        /// <summary>
        /// Sorts ascending by source check UID. Findings from the same check compare as equal, so
        /// their relative order depends on the sort used.
        /// </summary>
        public int Compare(ILINCheckError x, ILINCheckError y)
        {
            return x.SourceCheckUid.CompareTo(y.SourceCheckUid);
        }
    }
    internal class LINCheckError : ILINCheckError
    {
        #region Attributes

        public errorSeverity mSeverity;

        /// <summary>
        /// Defaults to 0 when a check sets no line, and the text output treats 0 as a real line.
        /// </summary>
        private int mLine = 0;

        /// <summary>
        /// Text fields start empty rather than null, so the whitespace tests in the text output
        /// skip them when unset.
        /// </summary>
        private String mDescription = "";

        /// <summary>
        /// Must not be null, because the three forwarding properties below dereference it.
        /// </summary>
        public readonly LINCheckBase mSourceCheck;

        private String mErrorSource = "";

        private String mConstraint = "";

        #endregion

        #region Methods and Properties

        public LINCheckError(LINCheckBase sourceCheck, errorSeverity severity)
        {
            mSourceCheck = sourceCheck;
            mSeverity = severity;
        }

        public errorSeverity Severity
        {
            get
            {
                return mSeverity;
            }
            set
            {
                this.mSeverity = value;
            }
        }

        public int Line
        {
            get
            {
                return mLine;
            }
            set
            {
                this.mLine = value;
            }
        }

        public checkType CheckType
        {
            get { return mSourceCheck.Type; }
        }

        public uint SourceCheckUid
        {
            get { return mSourceCheck.UId; }
        }

        public int SourceCheckExecutionTime
        {
            get { return mSourceCheck.ExecutionTime; }
        }

        public String Description
        {
            get { return mDescription; }
            set { this.mDescription = value; }
        }

        public String Constraint
        {
            get
            {
                return mConstraint;
            }
            set
            {
                this.mConstraint = value;
            }
        }

        public String ErrorSource
        {
            get
            {
                return mErrorSource;
            }
            set
            {
                this.mErrorSource = value;
            }
        }
        #endregion
    }
}
