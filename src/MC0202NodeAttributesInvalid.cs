/*
 * Checks the slave node attributes of LDF files whose version is 2.x or ISO, and returns false
 * when any warning is raised. Run walks every slave that CheckerDatabase.Slaves returns and finds
 * that slave's container in the node attributes section by its original name. For each slave it
 * checks the width of the response error signal, that configured and initial NADs are unique
 * across all slaves, and that values are unique within that slave's configurable frames list. The
 * two NAD lists are shared across the slave loop, so the first slave using a NAD is accepted and
 * each later one is reported. Files of any other version pass without checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Modelling Check 202 Node attributes invalid
    /// </summary>
    internal class MC0202NodeAttributesInvalid : LINModellingCheckBase
    {
        /// <summary>
        /// constructor
        /// </summary>
        public MC0202NodeAttributesInvalid()
            : base(202)
        {
            // Links this check to requirement 103 through the array inherited from the base class;
            // 202 passed to the base constructor is the check number.
            predefinedRequirements = new uint[] {103};
        }
        /// <summary>
        /// check start
        /// </summary>
        /// <param name="ldf"></param>
        /// <returns></returns>
        internal override bool Run(LDFReader ldf)
        {
            // Starts true and is only ever set false, so true means no warning was submitted.
            bool retVal = true;
            // Hold every configured and initial NAD seen so far, over all slaves. A value is added
            // only by the first slave that uses it, so each list holds no duplicates.
            List<uint> l_NAD = new List<uint>();
            List<uint> l_initNAD = new List<uint>();
            // M_ISO
            if (CheckerDatabase.Is2xVersion(ldf) ||
                CheckerDatabase.IsISO(ldf))
            {
                // Reached only for 2.x or ISO files. Without a reader or model the result of
                // CheckFailed is returned instead.
                if (null != ldf && null != ldf.Model)
                {
                    COMdbLib.ILINSlaveNodeSet slaveNodes = CheckerDatabase.Slaves(ldf);
                    // With no slave set, nothing is checked and the result stays true.
                    if (null != slaveNodes)
                    {
                        foreach (COMdbLib.ILINSlaveNode slaveNode in slaveNodes)
                        {
                            // The section is looked up again for each slave. If it is missing or
                            // invalid, that slave is skipped without any error.
                            Container sectionNodeAttributes = ldf.Model.FindContainer(
                                CheckerResources.KeywordLDFNodeAttributes);
                            if (null != sectionNodeAttributes && sectionNodeAttributes.IsValid())
                            {
                                // Matches by the name as written in the file, through
                                // GetOrginalName, rather than by the database name.
                                Container slaveAttributesContainer = sectionNodeAttributes.FindContainer(LINFormat.GetOrginalName(
                                    slaveNode.Name, ldf));
                                if (null != slaveAttributesContainer && slaveAttributesContainer.IsValid())
                                {
                                    COMdbLib.ISignal errorSignal = slaveNode.ResponseErrorSignal;
                                    // The width check runs only when the slave has a response
                                    // error signal assigned.
                                    if (null != errorSignal)
                                    {
                                        Container.Prop responseErrorProperty = slaveAttributesContainer.FindProperty(CheckerResources.KeywordLDFResponseErrorSignal);
                                        // If the property is not found in the text, the width is
                                        // not checked and no line is reported.
                                        if (null != responseErrorProperty && responseErrorProperty.IsValid()) 
                                        {
                                            int i_Line = responseErrorProperty.Line;
                                            // J2602 slaves need a 3-bit signal and all other
                                            // protocol versions need 1 bit. For example, a
                                            // non-J2602 slave with a 3-bit signal fails here,
                                            // falls to the else branch, and is reported with the
                                            // expected width "1".
                                            if (CheckerDatabase.IsJ2602(slaveNode.ProtocolVersion) &&
                                                3 != errorSignal.Bitcount)
                                            {
                                                SubmitError(
                                                i_Line,
                                                String.Format(
                                                    CheckerResources.ErrorDescModellingInvalidResponseErrorSignal, "3"),
                                                String.Format(
                                                    CheckerResources.ErrorDescSource_2, 
                                                    LINFormat.GetOrginalName(slaveNode.Name, ldf),
                                                    CheckerResources.KeywordLDFResponseErrorSignal
                                                ),
                                                String.Empty,
                                                errorSeverity.warning);
                                                retVal = false;
                                            }
                                            else if (!CheckerDatabase.IsJ2602(slaveNode.ProtocolVersion) &&
                                                1 != errorSignal.Bitcount)
                                            {
                                                SubmitError(
                                                i_Line,
                                                String.Format(
                                                    CheckerResources.ErrorDescModellingInvalidResponseErrorSignal, "1"),
                                                String.Format(
                                                    CheckerResources.ErrorDescSource_2,
                                                    LINFormat.GetOrginalName(slaveNode.Name, ldf),
                                                    CheckerResources.KeywordLDFResponseErrorSignal
                                                ),
                                                String.Empty,
                                                errorSeverity.warning);
                                                retVal = false;
                                            }
                                        }
                                        

                                    }

                                    // Example: slaves A, B and C with configured NADs 2, 5 and 2.
                                    // A and B add 2 and 5, and C is reported at its configured NAD
                                    // line. The warning and the false result depend on finding
                                    // that property; if it is absent, the duplicate passes
                                    // unreported.
                                    if (l_NAD.Contains(slaveNode.ConfiguredNAD))
                                    {
                                        Container.Prop keywordConfiguredNAD = slaveAttributesContainer.FindProperty(CheckerResources.KeywordLDFConfiguredNAD);
                                        if (null != keywordConfiguredNAD && keywordConfiguredNAD.IsValid())
                                        {
                                            int i_Line = keywordConfiguredNAD.Line;
                                            SubmitError(
                                                i_Line,
                                                CheckerResources.ErrorDescModellingNotUniqueNAD,
                                                String.Format(
                                                    CheckerResources.ErrorDescSource_2,
                                                    LINFormat.GetOrginalName(slaveNode.Name, ldf),
                                                    CheckerResources.KeywordLDFConfiguredNAD
                                                ),
                                                String.Empty,
                                                errorSeverity.warning);
                                            retVal = false;
                                        }
                                    }
                                    else
                                    {
                                        // Only first occurrences are stored, so a third slave with
                                        // the same NAD is compared against the single stored entry
                                        // and reported too.
                                        l_NAD.Add(slaveNode.ConfiguredNAD);
                                    }
                                    // Holds whatever GetInitialNAD leaves in it through ref,
                                    // starting from 0. That value is compared like any other, so
                                    // two slaves both ending with 0 count as duplicates.
                                    UInt32 u_initNAD = 0;
                                    slaveNode.GetInitialNAD(ref u_initNAD);
                                    // Works like the configured NAD check, but uses a separate
                                    // list. A slave's initial NAD may therefore equal another
                                    // slave's configured NAD without a warning.
                                    if (l_initNAD.Contains(u_initNAD))
                                    {
                                        Container.Prop keywordInitialNAD = slaveAttributesContainer.FindProperty(CheckerResources.KeywordLDFInitialNAD);
                                        if (null != keywordInitialNAD && keywordInitialNAD.IsValid())
                                        {
                                            int i_Line = keywordInitialNAD.Line;
                                            SubmitError(
                                                i_Line,
                                                CheckerResources.ErrorDescModellingNotUniqueInitNAD,
                                                String.Format(
                                                    CheckerResources.ErrorDescSource_2,
                                                    LINFormat.GetOrginalName(slaveNode.Name, ldf),
                                                    CheckerResources.KeywordLDFInitialNAD
                                                ),
                                                String.Empty,
                                                errorSeverity.warning);
                                            retVal = false;
                                        }
                                    }
                                    else
                                    {
                                        l_initNAD.Add(u_initNAD);
                                    }
                                    Container keywordConfigurableFrames = slaveAttributesContainer.FindContainer(CheckerResources.KeywordLDFConfigurableFrames);
                                    if (null != keywordConfigurableFrames && keywordConfigurableFrames.IsValid())
                                    {
                                        // Created again for each slave, so the same value under
                                        // two different slaves is not flagged. Only repeats within
                                        // one slave's list are reported.
                                        List<string> l_messageIDs = new List<string>();
                                        foreach (Container.Prop p in keywordConfigurableFrames.Props)
                                        {
                                            // Properties with an empty or null value are skipped
                                            // and never count as duplicates.
                                            if (!string.IsNullOrEmpty(p.Value))
                                            {
                                                if (!l_messageIDs.Contains(p.Value))
                                                {
                                                    l_messageIDs.Add(p.Value);
                                                }
                                                else
                                                {
                                                    // Reported at the line of the repeated property and
                                                    // named by its property name. The first occurrence
                                                    // stays unreported.
                                                    SubmitError(
                                                        p.Line,
                                                        CheckerResources.ErrorDescModellingNotUniqueMessageID,
                                                        String.Format(
                                                            CheckerResources.ErrorDescSource_3,
                                                            CheckerResources.KeywordLDFConfigurableFrames,
                                                            p.Name
                                                        ),
                                                        String.Empty,
                                                        errorSeverity.warning);
                                                    retVal = false;
                                                }

                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // The slave exists in the database but has no valid container
                                    // in the section. It is reported at the section's own line,
                                    // with the slave's original name as the source.
                                    SubmitError(
                                        sectionNodeAttributes.Line,
                                        CheckerResources.ErrorDescFormatMissingMainSection,
                                        String.Format(
                                            CheckerResources.ErrorDescSource_3,
                                            CheckerResources.KeywordLDFNodeAttributes,
                                            LINFormat.GetOrginalName(slaveNode.Name, ldf)
                                        ),
                                        String.Empty,
                                        errorSeverity.warning);
                                    retVal = false;
                                }
                            }
                        }

                    }




                }
                else
                {
                    // Only reachable inside the version branch. For other versions a missing
                    // reader or model still returns true.
                    retVal = CheckFailed();
                }
            }
            return retVal;
        }
    }
}
