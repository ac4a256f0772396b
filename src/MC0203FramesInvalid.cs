/*
 * Checks the frame definitions of an LDF model and warns on five cases: frame IDs used twice,
 * event-triggered frames whose associated frames differ in CSModel or Size, sporadic frames whose
 * associated frames are not published by a master node, unconditional frames with an empty signal
 * set, and frames that appear in no schedule table. Run walks the frames from CheckerDatabase and
 * first asks GetFrameLine for the frame's line in the LDF text. Only frames with a positive line
 * take part in any test. Every finding sets the result to false, and a missing reader or model
 * fails the check through CheckFailed.
 */
using System;
using System.Collections.Generic;
using Vector.COMdbLib;

namespace Vector.FileEditors.LINConsistencyChecker
{
    internal class MC0203FramesInvalid : LINModellingCheckBase
    {
        public MC0203FramesInvalid() : base(203)
        {
            // Check 102 is declared as a requirement of this check; the other modelling checks in
            // this document declare the same.
            predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool checkResult = true;
            // Holds the IDs of frames seen so far. Only frames with a positive line are recorded,
            // so a frame missing from the LDF text never counts toward a duplicate.
            List<uint> IDCandidates = new List<uint>();
            if (ldf != null && ldf.Model != null)
            {
                ILINFrameSet frames = CheckerDatabase.Frames(ldf);
                if (frames != null)
                {
                    foreach (ILINFrame frame in frames)
                    {
                        int frameLine = GetFrameLine(frame, ldf);
                        // GetFrameLine returns -1 when the frame's section or entry is not found,
                        // which skips every test below for that frame.
                        if (frameLine > 0)
                        {
                            // The first frame with an ID is only recorded, and each later one with
                            // the same ID is a candidate for a warning. For frames A, B and C that
                            // all use ID 0x10, B and C are reported and A is not.
                            if (IDCandidates.Contains(frame.ID) == false)
                            {
                                IDCandidates.Add(frame.ID);
                            }
                            else
                            {
                                // The repeated frame itself decides the outcome. It is exempt when
                                // it has a dynamic ID or is sporadic, whichever frame held the ID
                                // first.
                                if (((frame.IsDynamicID == false) && !(frame is ILINSporadicFrame)))
                                {
                                    string keyword = String.Empty;

                                    // Sporadic frames are excluded above, so the keyword names
                                    // either the event-triggered section or the unconditional
                                    // frames section in the finding's source text.
                                    if (frame.FrameType == LINFrameType.LINFrameTypeEventTriggered)
                                        keyword = CheckerResources.KeywordLDFEventTriggeredFrames;
                                    else
                                        keyword = CheckerResources.KeywordLDFFrames;

                                    SubmitError(frameLine, String.Format(CheckerResources.ErrorDescModellingNotUniqueFrameID)
                                                         , String.Format(CheckerResources.ErrorDescSource_3, keyword, LINFormat.GetOrginalName(frame.Name, ldf))
                                                         , String.Empty
                                                         , errorSeverity.warning);
                                    checkResult = false;
                                }
                            }

                            //Check for matching settings between ETF and AssociatedFrames
                            if (frame is ILINEventTriggeredFrame)
                            {
                                ILINEventTriggeredFrame etframe = (ILINEventTriggeredFrame)frame;

                                // Every associated frame is compared with the event-triggered
                                // frame it belongs to. A frame that differs in both CSModel and
                                // Size yields two warnings.
                                foreach (ILINUnconditionalFrame associatedFrame in etframe.AssociatedFrames)
                                {
                                    // Only an associated frame with exactly one publisher is
                                    // compared. None, several or a null set calls CheckFailed and
                                    // fails the check without a warning text from this method.
                                    if ((associatedFrame.TxNodes != null)
                                            && (1 == associatedFrame.TxNodes.Count))
                                    {
                                        if (associatedFrame.CSModel != etframe.CSModel)
                                        {
                                            SubmitError(frameLine, String.Format(CheckerResources.ErrorDescModellingETFAssociatedFramesCSModel)
                                                              , String.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(etframe.Name, ldf), LINFormat.GetOrginalName(associatedFrame.Name, ldf))
                                                              , String.Empty
                                                              , errorSeverity.warning);
                                            checkResult = false;
                                        }
                                        if (associatedFrame.Size != etframe.Size)
                                        {
                                            SubmitError(frameLine, String.Format(CheckerResources.ErrorDescModellingETFAssociatedFramesSize)
                                                              , String.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(etframe.Name, ldf), LINFormat.GetOrginalName(associatedFrame.Name, ldf))
                                                              , String.Empty
                                                              , errorSeverity.warning);
                                            checkResult = false;
                                        }
                                    }
                                    else
                                    {
                                        CheckFailed();
                                        checkResult = false;
                                    }
                                }
                            }

                            //Check for matching settings between sporadic frames AssociatedFrames and Publisher
                            if (frame is ILINSporadicFrame)
                            {
                                ILINSporadicFrame spoframe = (ILINSporadicFrame)frame;

                                foreach (ILINUnconditionalFrame associatedFrame in spoframe.AssociatedFrames)
                                {
                                    // Unlike the event-triggered case, an associated frame without
                                    // exactly one publisher is passed over here and does not fail
                                    // the check.
                                    if ((associatedFrame.TxNodes != null)
                                            && (1 == associatedFrame.TxNodes.Count))
                                    {
                                        // The single publisher must be a master node; any other
                                        // node type produces a warning naming both the sporadic
                                        // and the associated frame.
                                        if (!(associatedFrame.TxNodes[0] is ILINMasterNode))
                                        {
                                            SubmitError(frameLine, String.Format(CheckerResources.ErrorDescModellingSporadicFrameAssociatedFramePublisher)
                                                              , String.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(spoframe.Name, ldf), LINFormat.GetOrginalName(associatedFrame.Name, ldf))
                                                              , String.Empty
                                                              , errorSeverity.warning);
                                            checkResult = false;
                                        }
                                    }
                                }
                            }

                            //Check for unconditional frames without signals
                            if (frame is ILINUnconditionalFrame)
                            {
                                ILINUnconditionalFrame uFr = frame as ILINUnconditionalFrame;

                                // A null signal set gives no finding; only a non-null set with a
                                // count of zero is reported.
                                if (uFr.MappedSignals != null)
                                {
                                    if ((uFr.MappedSignals == null) || (uFr.MappedSignals.Count == 0))
                                    {
                                        SubmitError(frameLine, String.Format(CheckerResources.ErrorDescModellingNoSignalOnFrame)
                                                          , String.Format(LINFormat.GetOrginalName(uFr.Name, ldf))
                                                          , String.Empty
                                                          , errorSeverity.warning);
                                        checkResult = false;
                                    }
                                }
                            }

                            //Check for frames which are not part of a schedule table
                            String frmIsPartOfTableName = String.Empty;
                            // A frame counts as scheduled when any slot of any table holds it
                            // directly, or holds an event-triggered or sporadic frame that lists
                            // it among its associated frames. The test compares object references
                            // through interface-typed variables, so a different object with the
                            // same name does not match. When there is no schedule table set, no
                            // not-scheduled warning is given.
                            ILINScheduleTableSet tables = CheckerDatabase.ScheduleTables(ldf);
                            if (tables != null)
                            {
                                foreach (ILINScheduleTable tbl in tables)
                                {
                                    ILINScheduleTableSlotSet slots = tbl.Slots;
                                    if (slots != null)
                                    {
                                        foreach (ILINScheduleTableSlot slot in slots)
                                        {
                                            if (slot.LINFrame is ILINEventTriggeredFrame)
                                            {
                                                foreach (ILINUnconditionalFrame associatedFrame in (slot.LINFrame as ILINEventTriggeredFrame).AssociatedFrames)
                                                {
                                                    if (associatedFrame != null)
                                                    {
                                                        if (associatedFrame == frame)
                                                        {
                                                            frmIsPartOfTableName = tbl.Name;
                                                            // This break ends only the loop over associated
                                                            // frames; the name test after the slot's own
                                                            // comparison then leaves the slot loop.
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (slot.LINFrame is ILINSporadicFrame)
                                            {
                                                foreach (ILINUnconditionalFrame associatedFrame in (slot.LINFrame as ILINSporadicFrame).AssociatedFrames)
                                                {
                                                    if (associatedFrame != null)
                                                    {
                                                        if (associatedFrame == frame)
                                                        {
                                                            frmIsPartOfTableName = tbl.Name;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (slot.LINFrame != null)
                                            {
                                                if (slot.LINFrame == frame)
                                                {
                                                    frmIsPartOfTableName = tbl.Name;
                                                    // A direct match ends the slot loop here, and the
                                                    // test after the slot loop then ends the table loop.
                                                    break;
                                                }
                                            }
                                            if (!String.IsNullOrEmpty(frmIsPartOfTableName))
                                                break;
                                        }
                                    }
                                    if (!String.IsNullOrEmpty(frmIsPartOfTableName))
                                        break;
                                }
                                // The name stays empty only when no table matched. This also
                                // covers event-triggered and sporadic frames themselves when no
                                // slot refers to them.
                                if (String.IsNullOrEmpty(frmIsPartOfTableName))
                                {
                                    SubmitError(frameLine, String.Format(CheckerResources.ErrorDescModellingFrameNotScheduled)
                                                      , String.Format(LINFormat.GetOrginalName(frame.Name, ldf))
                                                      , String.Empty
                                                      , errorSeverity.warning);
                                    checkResult = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A missing reader or model takes the result of CheckFailed rather than plain
                // false.
                checkResult = CheckFailed();
            }

            return checkResult;
        }

        /// <summary>
        /// Finds where a frame is defined in the LDF text. The section is chosen by frame type,
        /// then the entry is found by the frame's name from LINFormat.GetOrginalName. Frame types
        /// other than unconditional, event-triggered and sporadic have no section here and return
        /// -1.
        /// </summary>
        int GetFrameLine(ILINFrame frame, LDFReader ldf)
        {
            int line = -1;

            // Get the right LDF container which contains the frame
            Container frameContainer = null;
            if (frame.FrameType == LINFrameType.LINFrameTypeUnconditional)
            {
                frameContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFFrames);
            }
            else if (LINFrameType.LINFrameTypeEventTriggered == frame.FrameType)
            {
                frameContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFEventTriggeredFrames);
            }
            else if (LINFrameType.LINFrameTypeSporadic == frame.FrameType)
            {
                frameContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSporadicFrames);
            }

            if (frameContainer != null && frameContainer.IsValid())
            {
                Container foundFrameContainer = frameContainer.FindContainer(LINFormat.GetOrginalName(frame.Name, ldf));

                if (foundFrameContainer != null && foundFrameContainer.IsValid())
                {
                    line = foundFrameContainer.Line;
                }
            }
            return line;
        }
    }
}
