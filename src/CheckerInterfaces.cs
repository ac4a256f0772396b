using System.IO;
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Severity of a finding.
    /// </summary>
    public enum errorSeverity { error, warning, notification, skipped }

    /// <summary>
    /// Family a check belongs to.
    /// </summary>
    public enum checkType { basic, format, modelling, parameter, mapping }

    /// <summary>
    /// Result of a check run outside an editor; it only rises.
    /// </summary>
    public enum ResultStates { Success = 0, Warning, Error }

    /// <summary>
    /// Progress of a check run in percent.
    /// </summary>
    public delegate void PercentageEventArgs(int percent);

    public delegate void EmptyEventArgs();

    /// <summary>
    /// One finding of a check.
    /// </summary>
    public interface ILINCheckError
    {
        errorSeverity Severity { get; set; }
        int Line { get; set; }
        checkType CheckType { get; }
        uint SourceCheckUid { get; }
        int SourceCheckExecutionTime { get; }
        string Description { get; set; }
        string Constraint { get; set; }
        string ErrorSource { get; set; }
    }

    /// <summary>
    /// Builds the check objects for a reader.
    /// </summary>
    public interface ILINCheckBuilder
    {
        bool IsInitialized { get; set; }
        int CheckCount { get; }
        void SetReader(LDFReader ldf);
        LINCheckBase GetCheckById(uint number);
        void BuildCheckObjects(out List<LINCheckBase> listOfChecks, ref List<ILINCheckError> listOfErrors);
    }

    /// <summary>
    /// A checker session on one LDF file.
    /// </summary>
    public interface IConsistencyChecker
    {
        string Version { get; }
        LDFReader LdfReader { get; }
        ILINCheckBuilder CheckBuilder { get; }
        int Runtime { get; }
        event PercentageEventArgs SingleCheckFinished;
        event EmptyEventArgs CheckerControlFetched;
        void SetSourceData(string file);
        void SetSourceData(Stream fileStream);
        bool RunChecks();
        bool RunSingleCheck(LINCheckBase checkObject, List<ILINCheckError> outputErrorList);
        bool RunSingleCheck(uint checkUid, List<ILINCheckError> outputErrorList);
        bool GetCheckResults(out IList<ILINCheckError> errors);
        void Reset();
        void Close();
    }
}
