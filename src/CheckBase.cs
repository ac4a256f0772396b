/*
 * Builds every consistency check once, links each check to the checks it depends on, and runs a
 * check only when its dependencies came out clean. CheckBuilderBase.BuildCheckObjects fills a
 * UId-keyed dictionary through five abstract build steps. It then resolves each check's
 * PredefinedRequirementsByUid into check objects and returns the checks sorted by UId.
 * LINCheckBuilder supplies those steps, finding most check classes by reflection and creating the
 * parameter checks by hand. LINCheckBase.RunCheck clears the check's errors, skips Run when any
 * requirement's State is not ok, turns an exception from Run into a notification, and appends the
 * gathered errors to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Vector.COMdbLib;
using System.Diagnostics;

namespace Vector.FileEditors.LINConsistencyChecker
{
  /// <summary>
  /// The check dictionary is created only inside BuildCheckObjects, so CheckCount and GetCheckById
  /// must not be called before the first build.
  /// </summary>
  internal abstract class CheckBuilderBase : ILINCheckBuilder
  {
    protected LDFReader ldfReader;
    private Dictionary<uint, LINCheckBase> builtChecksByUId;
    /// <summary>
    /// Last check passed to AddCheck; SetCurrentRequirements acts on it, so it must be called right
    /// after the AddCheck of the check it configures.
    /// </summary>
    private LINCheckBase latestCheck;
    /// <summary>
    /// Errors reported while building; SubmitError drops them while this is still null, that is
    /// before the first BuildCheckObjects.
    /// </summary>
    private List<ILINCheckError> errorCache;
    bool isInitialized = false;
    /// <summary>
    /// Setting this back to false makes the next BuildCheckObjects discard all checks and build
    /// fresh instances.
    /// </summary>
    public bool IsInitialized
    {
      get { return isInitialized; }
      set { isInitialized = value; }
    }
    public int CheckCount
    {
      get { return builtChecksByUId.Count; }
    }
    protected CheckBuilderBase()    
    {
    }

    public void SetReader(LDFReader ldf)
    {
      ldfReader = null;
      ldfReader = ldf;
    }

    /// <summary>
    /// Returns null for an unknown UId instead of throwing; SetRequirements then drops such null
    /// entries.
    /// </summary>
    public LINCheckBase GetCheckById(uint number)
    {
      LINCheckBase check;
      if (builtChecksByUId.TryGetValue(number, out check))
      {
        return check;
      }
      return null;
    }

    /// <summary>
    /// Only the first call, or one after IsInitialized was reset, builds checks. Later calls reuse
    /// the same instances, append the cached build errors to listOfErrors again and relink
    /// requirements. listOfErrors may be null to ignore errors.
    /// </summary>
    public void BuildCheckObjects(out List<LINCheckBase> listOfChecks, ref List<ILINCheckError> listOfErrors)
    {
      if (!isInitialized)
      {
        errorCache = new List<ILINCheckError>();
        builtChecksByUId = new Dictionary<uint, LINCheckBase>(150);
        latestCheck = null;
        // The five steps run in this fixed order, but insertion order does not decide execution
        // order because the result is sorted by UId below.
        BuildBasicChecks();
        BuildFormatChecks();
        BuildModellingChecks();
        BuildParameterChecks();
        BuildMappingChecks();
      }

      if (listOfErrors != null)
      {
        listOfErrors.AddRange(errorCache);
      }

      // Runs after all build steps, so a requirement can name a check built in a later step; a UId
      // that no check carries resolves to null and is dropped.
      LinkRequirements();
      // Every requirement has a lower number than the check that needs it, so running in UId
      // order runs each check after its requirements.
      listOfChecks = builtChecksByUId.Values.OrderBy(check => check.UId).ToList();
      isInitialized = true;
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when two checks share a UId, so UIds must be unique
    /// across all five build steps.
    /// </summary>
    protected void AddCheck(LINCheckBase check)
    {
      builtChecksByUId.Add(check.UId, check);
      latestCheck = check;
    }

    protected abstract void BuildBasicChecks();
    protected abstract void BuildFormatChecks();
    protected abstract void BuildModellingChecks();
    protected abstract void BuildParameterChecks();
    protected abstract void BuildMappingChecks();

    /// <summary>
    /// Replaces the requirements of every check that declares predefined ones, overwriting anything
    /// SetCurrentRequirements gave such a check while building. Checks with a null array keep their
    /// current requirements.
    /// </summary>
    protected void LinkRequirements()
    {
      LINCheckBase[] requiredChecks;
      int index;
      foreach (var check in builtChecksByUId.Values)
      {
        if (null != check.PredefinedRequirementsByUid)
        {
          requiredChecks = new LINCheckBase[check.PredefinedRequirementsByUid.Length];
          index = 0;
          foreach (var uid in check.PredefinedRequirementsByUid)
          {
            // A UId equal to the check's own is removed later by SetRequirements, so a check never
            // ends up requiring itself.
            requiredChecks[index++] = GetCheckById(uid);
          }
          check.SetRequirements(requiredChecks);
        }
      }
    }

    /// <summary>
    /// Like LinkRequirements but for latestCheck only; only UIds already added can be resolved at
    /// this point, later ones become null and are ignored.
    /// </summary>
    protected void SetCurrentRequirements(params uint[] requirements)
    {
      LINCheckBase[] requiredChecks = new LINCheckBase[requirements.Length];
      for (int index = 0; index < requirements.Length; index++)
      {
        requiredChecks[index] = GetCheckById(requirements[index]);
      }

      latestCheck.SetRequirements(requiredChecks);
    }
    /// <summary>
    /// Scans every type of the assembly that declares checkType, private nested classes included,
    /// and keeps concrete direct or indirect subclasses. GetTypes has no documented order;
    /// BuildCheckObjects sorts the result by UId anyway.
    /// </summary>
    protected static List<Type> GetDerivedChecks(Type checkType)
    {
      IEnumerable<Type> checks = Assembly.GetAssembly(checkType).GetTypes();
      List<Type> derives = new List<Type>();

      foreach (Type check in checks)
      {
        if (check.IsSubclassOf(checkType) && !check.IsAbstract)
        {
          derives.Add(check);
        }
      }

      return derives;
    }

    protected void SubmitError(ILINCheckError err)
    {
      if (errorCache != null)
      {
        errorCache.Add(err);
      }
    }
  }

  internal class LINCheckBuilder : CheckBuilderBase
  {
    string[] requiredSchemaFiles = new string[]
    {
    };

    const uint customParameterCheckIdStart = 2000;

    public LINCheckBuilder()
      : base()
    {
    }

    protected override void BuildBasicChecks()
    {
      foreach (Type type in GetDerivedChecks(typeof(LINBasicCheckBase)))
      {
        // Each discovered class needs a public parameterless constructor; Invoke(null) calls it
        // with no arguments.
        LINCheckBase check = (LINCheckBase)type.GetConstructor(new Type[0]).Invoke(null);
        AddCheck(check);
      }
    }
    protected override void BuildFormatChecks()
    {
      foreach (Type type in GetDerivedChecks(typeof(LINFormatCheckBase)))
      {
        LINCheckBase check = (LINCheckBase)type.GetConstructor(new Type[0]).Invoke(null);
        AddCheck(check);
      }
    }
    protected override void BuildModellingChecks()
    {
      foreach (Type type in GetDerivedChecks(typeof(LINModellingCheckBase)))
      {
        LINCheckBase check = (LINCheckBase)type.GetConstructor(new Type[0]).Invoke(null);
        AddCheck(check);
      }
    }
    /// <summary>
    /// Parameter checks are created explicitly instead of discovered. Their AddCheck order only
    /// affects latestCheck, since run order comes from the UId sort.
    /// </summary>
    protected override void BuildParameterChecks()
    {
      PC0301MainParameter pc0301check = new PC0301MainParameter();
      AddCheck(pc0301check);

      PC0303FrameParameter pc0303check = new PC0303FrameParameter();
      AddCheck(pc0303check);

      PC0302SlaveParameter pc0302check = new PC0302SlaveParameter();
      AddCheck(pc0302check);

      PC0304SignalParameter pc0304check = new PC0304SignalParameter();
      AddCheck(pc0304check);

      PC0305ScheduleTableSlotParameter pc0305check = new PC0305ScheduleTableSlotParameter();
      AddCheck(pc0305check);

      PC0306EncodingDefinitionParameter pc0306check = new PC0306EncodingDefinitionParameter();
      AddCheck(pc0306check);
    }
    protected override void BuildMappingChecks()
    {
      foreach (Type type in GetDerivedChecks(typeof(LINMappingCheckBase)))
      {
        LINCheckBase check = (LINCheckBase)type.GetConstructor(new Type[] { }).Invoke(null);
        AddCheck(check);
      }
    }

  }

  /// <summary>
  /// Base of every check: holds its UId, type, resolved requirements and the errors of its latest
  /// run, from which State is derived.
  /// </summary>
  public abstract class LINCheckBase
  {
    public  enum checkState { initial = 0, ok = 1, info = 2, warning = 3, error = 4 }
    public bool isEnabled = true;
    /// <summary>
    /// Resolved requirement objects, filled only through SetRequirements, which drops nulls and
    /// self-references.
    /// </summary>
    List<LINCheckBase> requiredChecks = new List<LINCheckBase>();
    checkType type;
    /// <summary>
    /// Null until the first RunCheck, which State reports as initial; each run replaces it with a
    /// fresh list.
    /// </summary>
    LinkedList<ILINCheckError> errorList;
    protected const string newLine = "\r\n";
    
    protected readonly uint uid;
    protected uint[] predefinedRequirements;
    Stopwatch sw = new Stopwatch();

    public LINCheckBase(uint id)
    : this(id, checkType.basic)
    {
    }
    public LINCheckBase(uint id, checkType type)
    {
      this.uid = id;
      this.type = type;
    }

    /// <summary>
    /// Any error severity gives error, otherwise any warning gives warning, otherwise info, so a
    /// run with only notification or skipped entries is info, not ok. Example: one warning plus one
    /// notification gives warning.
    /// </summary>
    public checkState State
    {
      get
      {
        if (errorList == null)
        {
          return checkState.initial;
        }
        if (0 == errorList.Count)
        {
          return checkState.ok;
        }
        checkState state = checkState.info;
        // Entries come only from SubmitError(LINCheckError), so the cast to LINCheckError holds
        // for every one.
        foreach (LINCheckError error in errorList)
        {
          if (error.mSeverity == errorSeverity.error)
          {
            return checkState.error;
          }
          if (error.mSeverity == errorSeverity.warning)
          {
            state = checkState.warning;
          }
        }
        return state;
      }
    }

    public checkType Type
    {
      get { return type; }
      protected set { type = value; }
    }

    public uint UId
    {
      get { return uid; }
    }

    /// <summary>
    /// Milliseconds of the last RunCheck truncated to int, including the requirement scan and any
    /// exception handling.
    /// </summary>
    public int ExecutionTime
    {
      get { return (int)sw.ElapsedMilliseconds; }
    }

    public uint[] PredefinedRequirementsByUid
    {
      get { return predefinedRequirements; }
    }

    abstract internal bool Run(LDFReader document);

    /// <summary>
    /// A fresh error list per run keeps entries of an earlier run out of State; errorListOut may be
    /// null.
    /// </summary>
    internal bool RunCheck(LDFReader document, ref List<ILINCheckError> errorListOut)
    {
      errorList = new LinkedList<ILINCheckError>();
      sw.Reset();
      sw.Start();
      
      bool allRequirementsFulfilled = true;
      bool isFulfilled;
      foreach (LINCheckBase check in requiredChecks)
      {
        // Only a requirement with State ok, meaning no entries at all, counts as fulfilled. A
        // requirement that was itself skipped has State info, so skipping spreads down a chain of
        // dependents.
        isFulfilled = check.State == checkState.ok;
        allRequirementsFulfilled &= isFulfilled;
        if (!isFulfilled)
        {
          // Every requirement is examined before deciding, so each unfulfilled one gets its own
          // skipped entry.
          SubmitRequirementError(check.uid);
        }
      }

      bool result = false;

      try
      {
        // Run is not called when a requirement is unfulfilled, and result stays false.
        result = allRequirementsFulfilled ? Run(document) : false;
      }
      catch (Exception)
      {
        // Any exception from Run is reduced to one notification naming this check's UId, and
        // RunCheck returns false.
        LINCheckError err = new LINCheckError(this, errorSeverity.notification);
        err.Description = string.Format(CheckerResources.ErrorDescGeneralCheckFailed, uid);
        SubmitError(err);
      }
      sw.Stop();

      if (errorListOut != null)
      {
        errorListOut.AddRange(errorList);
      }

      return result;
    }
    internal virtual void SubmitError(LINCheckError error)
    {
      errorList.AddLast(error);
    }

    /// <summary>
    /// Each text goes through Replace, so callers pass string.Empty rather than null; in all three
    /// the OEM-variant protocol keyword is replaced by KeywordLIN13ProtocolVersion.
    /// </summary>
    internal LINCheckError SubmitError(int line, string errorDesc, string errorSource, string errorConstraint, errorSeverity severity)
    {
      LINCheckError err = new LINCheckError(this, severity);

      errorDesc = errorDesc.Replace(CheckerResources.KeywordLINOEMvariantProtocolVersion, CheckerResources.KeywordLIN13ProtocolVersion);
      errorSource = errorSource.Replace(CheckerResources.KeywordLINOEMvariantProtocolVersion, CheckerResources.KeywordLIN13ProtocolVersion);
      errorConstraint = errorConstraint.Replace(CheckerResources.KeywordLINOEMvariantProtocolVersion, CheckerResources.KeywordLIN13ProtocolVersion);

      err.Description = errorDesc;
      err.ErrorSource = errorSource;
      err.Line = line;
      err.Constraint = errorConstraint;
      SubmitError(err);
      return err;
    }

    /// <summary>
    /// Clears the old list first, so each call replaces rather than extends the requirements.
    /// </summary>
    public void SetRequirements(params LINCheckBase[] requiredChecks)
    {
      this.requiredChecks.Clear();
      foreach (LINCheckBase required in requiredChecks)
      {
        if (required != null && UId != required.UId)
        {
          this.requiredChecks.Add(required);
        }
      }
    }

    private void SubmitRequirementError(uint requiredCheckNumber)
    {
      string errorDesc = string.Format(CheckerResources.ErrorDescGeneralRequirements);
      // The required check's UId padded to four digits, for example 20 becomes "0020"; line -1
      // marks an entry with no file position.
      string errorSource = string.Format("{0:D4}", requiredCheckNumber);
      string errorConstraint = string.Empty;
      errorSeverity severity = errorSeverity.skipped;
      SubmitError(-1, errorDesc, errorSource, errorConstraint, severity);
    }

    /// <summary>
    /// Returns false so callers can write ok = CheckFailed(); the source is this check's own UId
    /// padded to four digits.
    /// </summary>
    internal bool CheckFailed()
    {
      string desc;
      string source;
      string constraint;
      source = string.Format("{0:D4}", UId);
      constraint = string.Empty;
      desc = CheckerResources.ErrorDescGeneralCheckFailed;
      SubmitError(-1, desc, source, constraint, errorSeverity.notification);
      return false;
    }

    /// <summary>
    /// Depends only on isEnabled; the document is not inspected.
    /// </summary>
    internal bool IsRunnableForDocument()
    {
      return isEnabled;
    }
  }
}
