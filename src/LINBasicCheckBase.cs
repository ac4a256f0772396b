/*
 * Defines the basic checks, private nested subclasses of LINBasicCheckBase that LINCheckBuilder
 * finds by reflection, each with a fixed UId. Check 0 turns file errors from the reader's
 * ErrorText into entries, and checks 20 and 21 turn error blocks and three specific warning blocks
 * of that text into entries with line numbers. Check 10 compares the file's language and protocol
 * versions with the valid and supported lists from the reader's XmlReader. Check 30 compares each
 * slave node's protocol with the file's and with the supported list. Checks 10, 20 and 21 require
 * check 0 and check 30 requires 10 and 20, so any entry reported by a required check makes its
 * dependents skip.
 */
using System;
using System.Text;
using Vector.COMdbLib;
using System.Linq;

namespace Vector.FileEditors.LINConsistencyChecker
{
  internal abstract class LINBasicCheckBase : LINCheckBase
  {
    protected LINBasicCheckBase(uint id)
      : base(id, checkType.basic)
    {
    }
     
    #region Checks
    /// <summary>
    /// UId 0 with no requirements, the root of the basic check chain.
    /// </summary>
    private class BC0000FileCheck : LINBasicCheckBase
    {
      public BC0000FileCheck()
        : base(0)
      {
      }

      internal override bool Run(LDFReader document)
      {
        bool ok = true;
        if (document.HasErrors())
        {
          StringBuilder content = document.ErrorText;
          // Empty lines are dropped, so the pairing below works on non-empty lines only.
          string[] lines = content.ToString().Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
          if (null != lines)
          {
            // Stops one short of the end because each marker line is read together with the line
            // after it; a marker on the last line is not reported.
            for (uint lineIndex = 0; (lineIndex < lines.Length - 1); lineIndex++)
            {
              if (lines[lineIndex].StartsWith(CheckerResources.ErrorPraefixFile))
              {
                // Splits at the first colon only: "a: b: c" gives "a" and " b: c", untrimmed. The
                // first part goes in the description slot and the rest in the source slot; with no
                // colon the source is empty.
                string[] error = lines[lineIndex + 1].Split(new char[] { ':' }, 2);
                if (null != error)
                {
                  string description = string.Empty;
                  if (error.Length > 1)
                  {
                    description = error[1];
                  }
                  SubmitError(-1, error[0], description, string.Empty, errorSeverity.error);
                  ok = false;
                }
              }
            }
          }
        }

        return ok;
      }
    }
    private class BC10LDFCheck : LINBasicCheckBase
    {
      public BC10LDFCheck()
        : base(10)
      {
        predefinedRequirements = new uint[] { 0 };
      }

      internal override bool Run(LDFReader ldf)
      {
        bool ok = true;

        // Either lookup may return null; the combined test below sends such files to CheckFailed.
        Container.Prop languageVersionProperty = ldf.Model.FindProperty(CheckerResources.KeywordLDFLanguageVersion);
        Container.Prop protocolVersionProperty = ldf.Model.FindProperty(CheckerResources.KeywordLDFProtocolVersion);
        bool isValidLanguageVersion = false;
        bool isSupportedLanguageVersion = false;
        string[] validLanguageVersion = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameValidLanguageVersions);
        string[] supportedLanguageVersion = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameSupportedLanguageVersions);
        // Without a list the check is reported as failed further down.
        if (validLanguageVersion != null)
          System.Array.Sort(validLanguageVersion);

        bool isValidProtocolVersion = false;
        bool isSupportedProtocolVersion = false;
        string[] validProtocolVersion = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameValidProtocolVersions);
        string[] supportedProtocolVersion = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameSupportedProtocolVersions);
        if (validProtocolVersion != null)
          System.Array.Sort(validProtocolVersion);

        if (null != ldf
            && null != languageVersionProperty
            && languageVersionProperty.IsValid()
            && null != protocolVersionProperty
            && protocolVersionProperty.IsValid()
            && null != ldf.XmlReader
            && validProtocolVersion != null
            && validLanguageVersion != null)
        {
          // Versions are matched by exact string equality, and support is only looked up once a
          // value is found valid.
          if (!string.IsNullOrEmpty(protocolVersionProperty.Value))
          {
            foreach (string version in validProtocolVersion)
            {
              if (version == protocolVersionProperty.Value)
              {
                isValidProtocolVersion = true;
                isSupportedProtocolVersion = Enumerable.Contains(supportedProtocolVersion, version);
                break;
              }
            }
          }
          else
          {
            // An empty value reports the check as failed, yet the invalid-version warning below is
            // still added because the valid flag stays false.
            CheckFailed();
            ok = false;
          }

          if (!string.IsNullOrEmpty(languageVersionProperty.Value))
          {
            foreach (string version in validLanguageVersion)
            {
              if (version == languageVersionProperty.Value)
              {
                isValidLanguageVersion = true;
                isSupportedLanguageVersion = Enumerable.Contains(supportedLanguageVersion, version);
                break;
              }
            }
          }
          else
          {
            CheckFailed();
            ok = false;
          }

          // Invalid takes precedence over unsupported, so each version gets at most one of the two
          // warnings.
          if (!isValidLanguageVersion)
          {
            SubmitError(languageVersionProperty.Line, CheckerResources.ErrorDescParameterInvalid, CheckerResources.KeywordLDFLanguageVersion, ldf.XmlReader.GetConstraintByName(CheckerResources.DefinitionNameValidLanguageVersions), errorSeverity.warning);
            ok = false;
          }
          else if (!isSupportedLanguageVersion)
          {
            SubmitError(languageVersionProperty.Line, CheckerResources.ErrorDescParameterUnsupported, CheckerResources.KeywordLDFLanguageVersion, ldf.XmlReader.GetConstraintByName(CheckerResources.DefinitionNameSupportedLanguageVersions), errorSeverity.warning);
            ok = false;
          }

          if (!isValidProtocolVersion)
          {
            string ValidProtoVersion;
            ValidProtoVersion = ldf.XmlReader.GetConstraintByName(CheckerResources.DefinitionNameValidProtocolVersions);
            // Removes the OEM-variant keyword from the listed constraint only where ", " precedes
            // it: a constraint "A, B, K" with K that keyword becomes "A, B".
            ValidProtoVersion = ValidProtoVersion.Replace(", "+CheckerResources.KeywordLINOEMvariantProtocolVersion, "");
            SubmitError(protocolVersionProperty.Line, CheckerResources.ErrorDescParameterInvalid, CheckerResources.KeywordLDFProtocolVersion, ValidProtoVersion, errorSeverity.warning);
            ok = false;
          }
          else if (!isSupportedProtocolVersion)
          {
            string ValidProtoVersion;
            ValidProtoVersion = ldf.XmlReader.GetConstraintByName(CheckerResources.DefinitionNameSupportedProtocolVersions);
            ValidProtoVersion = ValidProtoVersion.Replace(", "+CheckerResources.KeywordLINOEMvariantProtocolVersion, "");
            SubmitError(protocolVersionProperty.Line, CheckerResources.ErrorDescParameterUnsupported, CheckerResources.KeywordLDFProtocolVersion, ValidProtoVersion, errorSeverity.warning);
            ok = false;
          }
          if(!string.IsNullOrEmpty(languageVersionProperty.Value))
          {
            // Correspondence is judged by LINFormat.AreCorrespondingVersions and only when a
            // language version is present; an empty one ends the check as failed.
            if(!LINFormat.AreCorrespondingVersions(languageVersionProperty.Value, protocolVersionProperty.Value))
            {
              SubmitError(
                protocolVersionProperty.Line, 
                CheckerResources.ErrorDescFormatVersionsDiffer, 
                string.Format(CheckerResources.ErrorDescSource_5, CheckerResources.KeywordLDFProtocolVersion, CheckerResources.KeywordLDFLanguageVersion), 
                string.Empty, 
                errorSeverity.warning);
              ok = false;
            }
          }
          else
          {
            ok = CheckFailed();
          }
        }
        else
        {
          // Reached when a version property is missing or invalid or a definition list is missing;
          // no version warnings are issued then.
          ok = CheckFailed();
        }

        return ok;
      }
    }
    private class BC0020ComDbLibCheck : LINBasicCheckBase
    {
      public BC0020ComDbLibCheck()
        : base(20)
      {
        predefinedRequirements = new uint[] { 0 };
      }

      internal override bool Run(LDFReader document)
      {
        bool ok = true;

        StringBuilder content = document.ErrorText;
        // Blocks are separated by blank lines; empty blocks are kept, and the loop never examines
        // the final block.
        string[] lines = content.ToString().Split(new string[] { "\r\n\r\n" }, StringSplitOptions.None);
        if (null != lines)
        {
          errorSeverity severity = errorSeverity.notification;
          int lineNo = 0;
          for (uint lineIndex = 0; (lineIndex < lines.Length - 1); lineIndex++)
          {
            // Only blocks starting with this prefix are reported, all with error severity.
            if (lines[lineIndex].StartsWith("Error (Code: "))
            {
              severity = errorSeverity.error;
              // The header before ":\n" supplies the line number and the text after it the
              // message.
              string[] temp = lines[lineIndex].Split(new string[] { ":\n" }, StringSplitOptions.None);
              if (temp.Length > 1)
              {
                string[] error = temp[1].Split(new char[] { ':' });
                // The last whitespace-separated header token is parsed; TryParse leaves 0 when it
                // is not a number, so the reported line becomes -1, the no-position marker.
                var lineNumber = temp[0].Split();
                if (lineNumber != null)
                  int.TryParse(lineNumber.LastOrDefault(), out lineNo);
                if (null != error)
                {
                  if (1 == error.Length)
                  {
                    SubmitError(lineNo - 1, error[0].Trim(), string.Empty, string.Empty, severity);
                  }
                  else if (1 < error.Length)
                  {
                    // Splits at every colon: body "A: B: C" gives description "A" and source "B",
                    // and anything after the second colon is dropped.
                    SubmitError(lineNo - 1, error[0].Trim(), error[1].Trim(), string.Empty, severity);
                  }
                  ok = false;
                }
              }
            }
          }
        }

        return ok;
      }
    }
    private class BC0021ComDbLibCheck : LINBasicCheckBase
    {
      public BC0021ComDbLibCheck()
        : base(21)
      {
        predefinedRequirements = new uint[] { 0 };
      }

      internal override bool Run(LDFReader document)
      {
        bool ok = true;

        StringBuilder content = document.ErrorText;
        // Unlike check 20, empty blocks are removed and the last block is examined too.
        string[] lines = content.ToString().Split(new string[] { "\r\n\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        if (null != lines)
        {
          errorSeverity severity = errorSeverity.notification;
          int lineNo = 0;
          for (uint lineIndex = 0; (lineIndex < lines.Length); lineIndex++)
          {
            // Only these three warning codes are reported, with warning severity; all other
            // warnings are left alone.
            if ((lines[lineIndex].StartsWith("Warning (Code: 300000000)") || lines[lineIndex].StartsWith("Warning (Code: 300000012):") || lines[lineIndex].StartsWith("Warning (Code: 300000013):")))
            {
              severity = errorSeverity.warning;
              string[] temp = lines[lineIndex].Split(new string[] { ":\n" }, StringSplitOptions.RemoveEmptyEntries);
              if (temp.Length > 1)
              {
                string[] error = temp[1].Split(new char[] { ':' });
                var lineNumber = temp[0].Split();
                if (lineNumber != null)
                  int.TryParse(lineNumber.LastOrDefault(), out lineNo);
                if (null != error)
                {
                  if (1 == error.Length)
                  {
                    SubmitError(lineNo - 1, error[0].Trim(), string.Empty, string.Empty, severity);
                  }
                  else if (1 < error.Length)
                  {
                    SubmitError(lineNo - 1, error[0].Trim(), error[1].Trim(), string.Empty, severity);
                  }
                  ok = false;
                }
              }
            }
          }
        }

        return ok;
      }
    }
    private class BC0030CoreCheck : LINBasicCheckBase
    {
      public BC0030CoreCheck()
        : base(30)
      {
        // Skipped unless checks 10 and 20 both finished without any entry.
        predefinedRequirements = new uint[] { 10, 20 };
      }
      internal override bool Run(LDFReader document)
      {
        bool ok = true;
        string[] supportedProtocolVersion = document.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameSupportedProtocolVersions);
        // A null slave set or model is the only case reported as CheckFailed; a missing or invalid
        // node attributes container ends with ok and no entries.
        ILINSlaveNodeSet slaveNodes = CheckerDatabase.Slaves(document);

        if (null != slaveNodes && null != document.Model)
        {
          Container nodeAttribsCont = document.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
          if (null != nodeAttribsCont && nodeAttribsCont.IsValid())
          {
            foreach (ILINSlaveNode slaveNode in slaveNodes)
            {
              // Slaves are looked up under their original names from the file; a slave without a
              // valid container or protocol property is passed over without an entry.
              Container slaveCont = nodeAttribsCont.FindContainer(LINFormat.GetOrginalName(slaveNode.Name, document));
              if (null != slaveCont && slaveCont.IsValid())
              {
                Container.Prop protocolProp = slaveCont.FindProperty(CheckerResources.KeywordLDFProtocol);
                if (null != protocolProp && protocolProp.IsValid())
                {
                  // Warns when IsHigherVersionThan returns false for the slave's version and that
                  // version also differs from the bus's; the shown constraint is protocol <=
                  // protocol version.
                  if (!CheckerDatabase.IsHigherVersionThan(document, slaveNode.ProtocolVersion) && slaveNode.ProtocolVersion != CheckerDatabase.LINBus(document).ProtocolVersion)
                  {
                    SubmitError(protocolProp.Line, CheckerResources.ErrorDescParameterInvalidNodeParam, string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slaveNode.Name, document), CheckerResources.KeywordLDFProtocol), string.Format("{0} <= {1}", CheckerResources.KeywordLDFProtocol, CheckerResources.KeywordLDFProtocolVersion), errorSeverity.warning);
                    ok = false;
                  }
                  bool supported = false;
                  // Support is tested on the raw property text, not on slaveNode.ProtocolVersion,
                  // by exact string match.
                  foreach (string item in supportedProtocolVersion)
                  {
                    if (item == protocolProp.Value)
                    {
                      supported = true;
                      break;
                    }
                  }
                  if (!supported)
                  {
                    string suppProtoVersion;
                    suppProtoVersion = document.XmlReader.GetConstraintByName(CheckerResources.DefinitionNameSupportedProtocolVersions);
                    // Same OEM-variant removal from the constraint as in check 10.
                    suppProtoVersion = suppProtoVersion.Replace(", "+CheckerResources.KeywordLINOEMvariantProtocolVersion, "");
                    SubmitError(protocolProp.Line, CheckerResources.ErrorDescParameterUnsupported, string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slaveNode.Name, document), CheckerResources.KeywordLDFProtocol), suppProtoVersion, errorSeverity.warning);
                    ok = false;
                  }
                }
              }
            }
          }
        }
        else
        {
          ok = CheckFailed();
        }

        return ok;
      }
    }

    #endregion
  }
}
