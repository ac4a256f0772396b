using System;
using System.Collections.Generic;
using System.Linq;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Modelling Check 201 Schedule tables invalid
    /// checking all schedule tables and slots according to the LIN Specification 2.2 A 4.4.1
    /// schedule tables schould have a other slot assignment as sporadic frames can have.
    /// A.4.4.1 Section 3.2.1
    /// "....If the sequence contains a table of collision resolving tables, 
    /// all frames in the table shall be unconditional frames....."
    /// and if the table contains an event triggered frame there must be also specified collision 
    /// resolving frames.
    /// (informational "ldf-spec": 
    /// "2.9.1.3	<FixedSchedTable>
    /// If the FixedSchedTable contains a EventTriggeredFrame you are not allowed to assign id to the slave node.
    /// Common Data Elements
    /// FixedSchedTable:
    /// "....The table may include event triggered frames;
    /// all event triggered frames included shall have a collision resolving schedule table....."
    /// (informational "ldf-specification":
    /// "2.10.2.6	<Event Triggered Frame>
    /// If there is no frame within a table that can handle a collision resolving request the master
    /// has to switch to anothe table. The handling of a collision resolving schedule table within 
    /// the master is master specific.
    /// Event triggered frames can have at most 16 kompatible unconditional frames. This kompatibility
    /// is used to set up collision resolving schedule tables. If there is no unconditional frame
    /// within a schedule table that can handle a collision resolving request the master has to switch
    /// to another table within a specified delay given by the attribute <Time in between bit-middle
    /// transition of falling edge of a header to bit-middle transition of falling edge of successive
    /// header> as a maximal delay for the next frame.
    /// Collision resolving requests be executed within the delay time specified with the attribute
    /// <Time in between bit-middle transition of falling edge of sync byte of a response to the
    /// bit-middle transition of falling edge of sync byte of successive response>. This collision
    /// resolving request can be executed preempted or unpreempted.
    /// If a request will not be answered due to several reasons is not defined in this specification.
    /// Common Data Elements
    /// TriggeredBy(ETF), DelayResp :
    /// The time must be smaller than the TimeBasis of the master. Time must be a multiple of the
    /// timebase of the master.
    /// Common Data Elements
    /// DelayHead :	
    /// The time must be smaller than the TimeBasis of the master and the delay must a minimum of one Timebase step.
    /// If the appropriate transition of an unconditional frame occurs, the slave shall initiate either a
    /// frame read or frame write. If the slave fails to initiate the frame read or write within the
    /// bit-middle transition of falling start edge to the bit-middle transition of falling start edge of
    /// the next frame slot swith a tolerance of 2 bits..............
    /// historical: The Time between bit-middle transition of falling edge of a header to bit-middle transition
    /// of falling edge of successive header is limited by the time base of the master;
    /// HeaderTo....HeaderTo.... is limited to 2 seconds"
    /// LIN Spec A.4.4.1 section 3.2.2:
    /// "....The length of each frame slot shall be defined as max ResponseSlot + 1 * headerLength + C, 
    /// where header length is the maximum length of the LIN messageheader af opcode 47.6 bit-times
    /// and C is the time between the end of the header and the beginning of the reponse space 5 bit-times.....";
    /// A.4.4.1 section 3.1.1 :
    /// "...The framing errors on non ralevant bytes shall be ignored..." setting to all
    /// "...the length of the frame slots must be a minimum of 49 bit-times...(47.6 + n * 10.4)"
    /// A.4.4.1 section 3.1.2:
    /// "The following relationship should be held for every frame
    /// slot. 1.2 * (max ResponseSlot + 1 * headerLength + C) < frameSlot < (n - 1) * 10 + 49. This
    /// timing applies for time-triggered schedule tables using Real-Time scheduling resolution.
    /// Event-triggered schedule tables are evaluated once every timeBase. Therefore no timing
    /// requirements on frame or slot length can be given."
    /// </summary>
    internal class MC0201ScheduleTablesInvalid : LINModellingCheckBase
    {
        /// <summary>
        /// positions of the parity bits in the 8-character MSB-first PID string
        /// </summary>
        enum LIN_PID_BITS { PARITY_P1 = 0, PARITY_P0 = 1 }
        /// <summary>
        /// identifier bits 0 .. 5 of a PID
        /// </summary>
        enum LIN_PARITY_BITS_FRAMEID { FRAME_ID_0 = 0, FRAME_ID_1, FRAME_ID_2, FRAME_ID_3, FRAME_ID_4, FRAME_ID_5 }
        /// <summary>
        /// constructor
        /// </summary>
        public MC0201ScheduleTablesInvalid()
            : base(201)
        {
            // Requirement 106 is registered as a precondition of this check in the base class, so
            // the check is tied to whatever that requirement covers.
            predefinedRequirements = new uint[] { 106 };
        }
        /// <summary>
        /// check start
        /// </summary>
        /// <param name="ldf"></param>
        /// <returns></returns>
        internal override bool Run(LDFReader ldf)
        {
            // Starts true and is only ever set to false, so one failed rule marks the whole check
            // failed while the remaining tables and slots are still reported.
            bool retVal = true;
            if (null != ldf && null != ldf.Model)
            {
                // A null table set ends the check silently with true; only a null reader or a null
                // model goes through CheckFailed.
                COMdbLib.ILINScheduleTableSet scheduleTableSet = CheckerDatabase.ScheduleTables(ldf);
                if (null != scheduleTableSet)
                {
                    Container sectionScheduleTables = ldf.Model.FindContainer(CheckerResources.KeywordLDFScheduleTables);
                    if (null != sectionScheduleTables && sectionScheduleTables.IsValid())
                    {
                        // A present but empty schedule table section is reported once at the
                        // section line, and no table-level checks follow.
                        if (0 == scheduleTableSet.Count)
                        {
                            SubmitError(
                                        sectionScheduleTables.Line,
                                        CheckerResources.ErrorDescModellingNoObjectDefined,
                                        CheckerResources.KeywordLDFScheduleTables,
                                        string.Empty,
                                        errorSeverity.warning);
                            retVal = false;
                        }
                        else
                        {
                            COMdbLib.ILINEventTriggeredFrameSet etfs = CheckerDatabase.EventTriggeredFrames(ldf);
                            // The event triggered frame set is fetched once before the table loop
                            // because every table is matched against it to find out whether it
                            // serves as a collision resolving table.
                            foreach (COMdbLib.ILINScheduleTable tb in scheduleTableSet)
                            {
                                // Tables are located in the text by their original name, so a
                                // table whose name cannot be mapped back to a container is skipped
                                // without any warning.
                                Container scheduleTableContainer = sectionScheduleTables.FindContainer(LINFormat.GetOrginalName(tb.Name, ldf));
                                if (null != scheduleTableContainer && scheduleTableContainer.IsValid())
                                {
                                    if (null == tb.Slots || 0 >= tb.Slots.Count)
                                    {
                                        SubmitError(
                                                    scheduleTableContainer.Line,
                                                    CheckerResources.ErrorDescModellingNoObjectDefined,
                                                    string.Format(CheckerResources.ErrorDescSource_3, CheckerResources.KeywordLDFScheduleTables, LINFormat.GetOrginalName(tb.Name, ldf)),
                                                    string.Empty,
                                                    errorSeverity.warning);
                                        retVal = false;
                                    }
                                    else
                                    {
                                        // Holds the first event triggered frame whose collision
                                        // resolving table is this table; when it is non-null,
                                        // every slot must be an unconditional frame and every
                                        // associated frame must appear in the table.
                                        COMdbLib.ILINEventTriggeredFrame csrt = null;
                                        // Collects every frame referenced by a slot, in slot order
                                        // and with duplicates, for the associated-frame checks
                                        // after the slot loop.
                                        List<COMdbLib.ILINFrame> containedFrames = new List<COMdbLib.ILINFrame>();
                                        if (null != etfs)
                                        {
                                            foreach (COMdbLib.ILINEventTriggeredFrame etf in etfs)
                                            {
                                                if (null != etf.CollisionResolvingScheduleTable &&
                                                    etf.CollisionResolvingScheduleTable == tb)
                                                {
                                                    csrt = etf;
                                                    break;
                                                }
                                            }

                                        }

                                        // Starts at the table line so warnings for a slot whose
                                        // container is not found still point into the table;
                                        // afterwards it holds the last slot line that was found.
                                        int i_Line = scheduleTableContainer.Line;
                                        // Declared outside the slot loop, so a slot that matches
                                        // none of the casts below keeps the keyword from the
                                        // previous slot.
                                        string keyword = string.Empty;
                                        // Counts how often each command keyword has appeared in
                                        // this table, so the n-th occurrence of, for example, the
                                        // same assign command is matched to the n-th container
                                        // with that keyword rather than always to the first.
                                        Dictionary<string, int> d_cache = new Dictionary<string, int>();
                                        // The slot-kind casts below are not exclusive; if a slot
                                        // implements several interfaces, the last matching cast
                                        // sets the keyword.
                                        foreach (COMdbLib.ILINScheduleTableSlot slot in tb.Slots)
                                        {
                                            if (null != slot.LINFrame)
                                            {
                                                keyword = LINFormat.GetOrginalName(slot.LINFrame.Name, ldf);
                                                containedFrames.Add(slot.LINFrame);
                                            }
                                            COMdbLib.IAssignNADSlot assignNAD = slot as COMdbLib.IAssignNADSlot;
                                            if (null != assignNAD)
                                            {
                                                keyword = CheckerResources.KeywordLDFAssignNAD;
                                            }
                                            COMdbLib.IConditionalChangeNADSlot conditionalChangeNAD = slot as COMdbLib.IConditionalChangeNADSlot;
                                            if (null != conditionalChangeNAD)
                                            {
                                                keyword = CheckerResources.KeywordLDFConditionalChangeNAD;
                                            }
                                            COMdbLib.IDataDumpSlot dataDump = slot as COMdbLib.IDataDumpSlot;
                                            if (null != dataDump)
                                            {
                                                keyword = CheckerResources.KeywordLDFDataDump;
                                            }
                                            COMdbLib.ISaveConfigurationSlot saveConfig = slot as COMdbLib.ISaveConfigurationSlot;
                                            if (null != saveConfig)
                                            {
                                                keyword = CheckerResources.KeywordLDFSaveConfiguration;
                                            }
                                            COMdbLib.IAssignFrameIdRangeSlot assignFrameRange = slot as COMdbLib.IAssignFrameIdRangeSlot;
                                            if (null != assignFrameRange)
                                            {
                                                keyword = CheckerResources.KeywordLDFAssignFrameIdRange;
                                            }
                                            COMdbLib.IFreeFormatSlot freeFormat = slot as COMdbLib.IFreeFormatSlot;
                                            if (null != freeFormat)
                                            {
                                                keyword = CheckerResources.KeywordLDFFreeFormat;
                                            }
                                            COMdbLib.IAssignFrameIdSlot assignFrameIDSlot = slot as COMdbLib.IAssignFrameIdSlot;
                                            if (null != assignFrameIDSlot)
                                            {
                                                keyword = CheckerResources.KeywordLDFAssignFrameId;
                                            }
                                            COMdbLib.IUnassignFrameIdSlot unassignFrameIDSlot = slot as COMdbLib.IUnassignFrameIdSlot;
                                            if (null != unassignFrameIDSlot)
                                            {
                                                keyword = CheckerResources.KeywordLDFUnassignFrameID;
                                            }
                                            Container scheduleTableFrameContainer = null;
                                            // The else branch is reached only when the keyword is
                                            // empty, which means no frame name and no command
                                            // keyword was set so far; here slot.LINFrame is
                                            // dereferenced without a null check.
                                            if (!string.IsNullOrEmpty(keyword))
                                            {
                                                if (!d_cache.ContainsKey(keyword))
                                                {
                                                    d_cache.Add(keyword, 0);
                                                }
                                                d_cache[keyword]++;
                                                // The occurrence count is 1-based because it is
                                                // incremented before the lookup, so the first slot
                                                // with a given keyword asks for occurrence 1.
                                                scheduleTableFrameContainer = scheduleTableContainer.FindContainer(keyword, d_cache[keyword]);
                                            }
                                            else
                                            {
                                                scheduleTableFrameContainer = scheduleTableContainer.FindContainer(LINFormat.GetOrginalName(slot.LINFrame.Name, ldf));
                                            }
                                            if (null != scheduleTableFrameContainer &&
                                                scheduleTableFrameContainer.IsValid())
                                            {
                                                i_Line = scheduleTableFrameContainer.Line;
                                                // The keyword is replaced by the container name, so
                                                // later warnings name the slot as written in the
                                                // file.
                                                keyword = scheduleTableFrameContainer.Name;

                                                // The frame being assigned must be listed among the
                                                // slave node's configurable frames; if the node, its
                                                // list or the frame is missing, the check is skipped
                                                // rather than reported.
                                                if (null != assignFrameIDSlot &&
                                                    null != assignFrameIDSlot.LINSlaveNode &&
                                                    null != assignFrameIDSlot.LINSlaveNode.ConfigurableFrames &&
                                                    null != assignFrameIDSlot.FrameToAssign)
                                                {
                                                    if (null ==
                                                        (from configurableFrame in assignFrameIDSlot.LINSlaveNode.ConfigurableFrames
                                                         where configurableFrame.LINFrame == assignFrameIDSlot.FrameToAssign
                                                         select configurableFrame).FirstOrDefault())
                                                    {
                                                        SubmitError(
                                                            i_Line,
                                                            string.Format(
                                                            CheckerResources.ErrorDescModellingFrameNotListedINConfigFramesList,
                                                            assignFrameIDSlot.FrameToAssign.Name,
                                                            assignFrameIDSlot.LINSlaveNode.Name
                                                            ),
                                                            string.Format(
                                                            CheckerResources.ErrorDescSource_4,
                                                            LINFormat.GetOrginalName(tb.Name, ldf),
                                                            keyword
                                                            ),
                                                            String.Empty,
                                                            errorSeverity.warning);
                                                        retVal = false;
                                                    }
                                                }

                                                // Same rule as the assign check, applied to the
                                                // frame being unassigned.
                                                if (null != unassignFrameIDSlot &&
                                                    null != unassignFrameIDSlot.LINSlaveNode &&
                                                    null != unassignFrameIDSlot.LINSlaveNode.ConfigurableFrames &&
                                                    null != unassignFrameIDSlot.FrameToUnassign)
                                                {
                                                    if (null ==
                                                        (from configurableFrame in unassignFrameIDSlot.LINSlaveNode.ConfigurableFrames
                                                         where configurableFrame.LINFrame == unassignFrameIDSlot.FrameToUnassign
                                                         select configurableFrame).FirstOrDefault())
                                                    {
                                                        SubmitError(
                                                            i_Line,
                                                            string.Format(
                                                                CheckerResources.ErrorDescModellingFrameNotListedINConfigFramesList,
                                                                unassignFrameIDSlot.FrameToUnassign.Name,
                                                                unassignFrameIDSlot.LINSlaveNode.Name
                                                            ),
                                                            string.Format(
                                                                CheckerResources.ErrorDescSource_4,
                                                                LINFormat.GetOrginalName(tb.Name, ldf),
                                                                keyword
                                                            ),
                                                            string.Empty,
                                                            errorSeverity.warning);
                                                        retVal = false;
                                                    }
                                                }

                                                if (null != assignFrameRange)
                                                {
                                                    // The frame index is the position of the first of
                                                    // the four PIDs in the slave's configurable frames
                                                    // list; PID n maps to index FrameIndex + n.
                                                    UInt32 u_Index = assignFrameRange.FrameIndex;
                                                    // Four PIDs per command; each one is read through a
                                                    // separate out-parameter getter.
                                                    ushort[] assignPIDs = new ushort[4];
                                                    assignFrameRange.GetFramePID1(out assignPIDs[0]);
                                                    assignFrameRange.GetFramePID2(out assignPIDs[1]);
                                                    assignFrameRange.GetFramePID3(out assignPIDs[2]);
                                                    assignFrameRange.GetFramePID4(out assignPIDs[3]);
                                                    // The frame id range assignment command is reported
                                                    // when it targets a node whose protocol version
                                                    // matches the LIN 2.0 keyword.
                                                    if (null != assignFrameRange.LINSlaveNode &&
                                                        CheckerResources.KeywordLIN20ProtocolVersion ==
                                                        assignFrameRange.LINSlaveNode.ProtocolVersion)
                                                    {
                                                        SubmitError(
                                                            i_Line,
                                                            CheckerResources.ErrorDescModellingAssignFrameIdRangeReference20Node,
                                                            string.Format(
                                                                CheckerResources.ErrorDescSource_4,
                                                                LINFormat.GetOrginalName(tb.Name, ldf),
                                                                keyword
                                                            ),
                                                            string.Empty,
                                                            errorSeverity.warning);
                                                        retVal = false;
                                                    }
                                                    for (uint i_pid = 0; i_pid < assignPIDs.Length; i_pid++)
                                                    {
                                                        // A value of 0 or 255 means that position is not
                                                        // used, so it skips the parity, identifier and index
                                                        // checks.
                                                        if (assignPIDs[i_pid] != 255 &&
                                                            assignPIDs[i_pid] != 0)
                                                        {
                                                            // An index out of range is reported further down,
                                                            // only after the list has already been indexed with
                                                            // it.
                                                            u_Index = assignFrameRange.FrameIndex + i_pid;
                                                            if (!PIDValid(assignPIDs[i_pid]))
                                                            {
                                                                SubmitError(i_Line,
                                                                    CheckerResources.ErrorDescModellingPIDInvalid,
                                                                    string.Format(
                                                                        CheckerResources.ErrorDescSource_2,
                                                                        keyword,
                                                                        CheckerResources.KeywordLINPID + i_pid),
                                                                    string.Empty,
                                                                    errorSeverity.warning);
                                                                retVal = false;
                                                                // If the parity check fails, the identifier and
                                                                // index checks for that PID are skipped, because the
                                                                // frame id taken from an invalid PID is meaningless.
                                                                continue;
                                                            }
                                                            // The frame id is the low six bits of the PID, for
                                                            // example 0x80 gives 0.
                                                            int frameID = GetFrameID(assignPIDs[i_pid]);
                                                            if (null != assignFrameRange.LINSlaveNode &&
                                                                null != assignFrameRange.LINSlaveNode.ConfigurableFrames)
                                                            {
                                                                uint configurableFramesCount = assignFrameRange.LINSlaveNode.ConfigurableFrames.Count;
                                                                COMdbLib.IConfigurableFrame configurableFrame = assignFrameRange.LINSlaveNode.ConfigurableFrames[
                                                                    u_Index];
                                                                // The frame at that index must carry the same id
                                                                // that the PID encodes.
                                                                if (null != configurableFrame && null != configurableFrame.LINFrame && configurableFrame.LINFrame.ID != frameID)
                                                                {
                                                                    SubmitError(i_Line,
                                                                        CheckerResources.ErrorDescModellingNoFrameIDForPID,
                                                                        string.Format(
                                                                            CheckerResources.ErrorDescSource_2,
                                                                            keyword,
                                                                            CheckerResources.KeywordLINPID + i_pid),
                                                                        string.Empty,
                                                                        errorSeverity.warning);
                                                                    retVal = false;
                                                                }
                                                                if (u_Index + 1 > configurableFramesCount)
                                                                {
                                                                    SubmitError(i_Line,
                                                                        CheckerResources.ErrorDescModellingConfigurableFrameIndexing,
                                                                        keyword,
                                                                        string.Empty,
                                                                        errorSeverity.warning);
                                                                    retVal = false;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A slave without a configurable frames list fails
                                                                // the check without emitting any warning.
                                                                retVal = false;
                                                            }
                                                        }
                                                    }

                                                }
                                                // The save configuration command is reported when it
                                                // addresses a node whose protocol version matches
                                                // the LIN 2.0 keyword.
                                                if (null != saveConfig &&
                                                    null != saveConfig.LINSlaveNode &&
                                                    CheckerResources.KeywordLIN20ProtocolVersion ==
                                                    saveConfig.LINSlaveNode.ProtocolVersion)
                                                {
                                                    SubmitError(
                                                        i_Line,
                                                        CheckerResources.ErrorDescModellingSaveConfigurationReference20Node,
                                                        string.Format(
                                                            CheckerResources.ErrorDescSource_4,
                                                            LINFormat.GetOrginalName(tb.Name, ldf),
                                                            keyword
                                                        ),
                                                        string.Empty,
                                                        errorSeverity.warning);
                                                    retVal = false;
                                                }


                                            }
                                            
                                            // The master is fetched again for every slot; without
                                            // a master, only the delay grid check is skipped.
                                            COMdbLib.ILINMasterNode lmn = CheckerDatabase.Master(ldf);
                                            if (null != lmn)
                                            {
                                                // Decimal is used so the remainder is exact; with
                                                // doubles, 10 % 0.1 leaves a tiny nonzero rest and
                                                // would give a false warning. For example, a delay
                                                // of 10 ms with a 5 ms time base passes, while 12 ms
                                                // leaves a rest of 2 and is reported.
                                                decimal slotDelay = (decimal)slot.SlotDelay;
                                                decimal timeBase = (decimal)lmn.Timebase;
                                                decimal modulo = slotDelay % timeBase;
                                                if (modulo > 0)
                                                {
                                                    SubmitError(
                                                        i_Line,
                                                        CheckerResources.ErrorDescModellingSlotDelay,
                                                        string.Format(CheckerResources.ErrorDescSource_2, keyword, CheckerResources.KeywordLDFDelay),
                                                        string.Empty,
                                                        errorSeverity.warning);
                                                    retVal = false;
                                                }
                                            }
                                            // The result is discarded, so this call has no effect
                                            // on the check.
                                            MinFrameTime(slot.LINFrame, ldf);
                                            double maxFrameTime = MaxFrameTime(slot.LINFrame, ldf);
                                            // Without a master there is no jitter to add.
                                            double jitter = null != lmn ? lmn.Jitter : 0;
                                            // The slot must be strictly longer than the worst-case
                                            // frame time plus master jitter. For example, at 19200
                                            // baud, an 8-byte frame with a 40% tolerance gives
                                            // about 2.48 + 4.69 + 1.88 = 9.04 ms, so a 10 ms slot
                                            // passes if the jitter is under 0.96 ms.
                                            if (maxFrameTime + jitter >= slot.SlotDelay)
                                            {
                                                SubmitError(i_Line,
                                                    CheckerResources.ErrorDescModellingMinSlotDelay,
                                                    string.Format(CheckerResources.ErrorDescSource_2, keyword, CheckerResources.KeywordLDFDelay),
                                                    string.Format("{0}{1}", Math.Round(maxFrameTime + jitter, 2).ToString(), CheckerResources.KeywordLDFUnitMilliseconds),
                                                    errorSeverity.warning);
                                                retVal = false;
                                            }
                                            // A collision resolving table may contain only
                                            // unconditional frame slots, and command slots count
                                            // as violations too.
                                            if (null != slot && null != csrt && !(slot is COMdbLib.IUnconditionalFrameSlot))
                                            {
                                                SubmitError(i_Line,
                                                    CheckerResources.ErrorDescModellingTableContainsNotOnlyUnconditionalFrames,
                                                    string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(tb.Name, ldf), LINFormat.GetOrginalName(keyword, ldf)),
                                                    string.Empty,
                                                    errorSeverity.warning);
                                                retVal = false;
                                            }
                                        }
                                        // Every frame associated with the event triggered frame
                                        // that this table resolves must be scheduled in the table;
                                        // a missing frame is reported once per frame at the table
                                        // line.
                                        if (null != containedFrames && null != csrt && null != csrt.AssociatedFrames)
                                        {
                                            foreach (COMdbLib.ILINUnconditionalFrame cf in csrt.AssociatedFrames)
                                            {
                                                if (!containedFrames.Contains(cf))
                                                {
                                                    SubmitError(scheduleTableContainer.Line,
                                                        CheckerResources.ErrorDescModellingTableContainNotAllAssociatedFrames,
                                                        string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(tb.Name, ldf), LINFormat.GetOrginalName(cf.Name, ldf)),
                                                        string.Empty,
                                                        errorSeverity.warning);
                                                    retVal = false;
                                                }
                                            }
                                        }
                                        // An event triggered or sporadic frame must not share a
                                        // table with any of its own associated unconditional
                                        // frames; a frame listed more than once in the table is
                                        // reported once for each entry.
                                        if (null != containedFrames)
                                        {
                                            foreach (COMdbLib.ILINFrame f in containedFrames)
                                            {
                                                if (f is COMdbLib.ILINEventTriggeredFrame)
                                                {
                                                    foreach (COMdbLib.ILINFrame assignedFrame in
                                                        (f as COMdbLib.ILINEventTriggeredFrame).AssociatedFrames)
                                                    {
                                                        if (containedFrames.Contains(assignedFrame))
                                                        {
                                                            SubmitError(scheduleTableContainer.Line,
                                                                CheckerResources.ErrorDescModellingETFWithAssoc,
                                                                string.Format(
                                                                    CheckerResources.ErrorDescSource_4,
                                                                    LINFormat.GetOrginalName(tb.Name, ldf),
                                                                    LINFormat.GetOrginalName(assignedFrame.Name, ldf)
                                                                ),
                                                                string.Empty,
                                                                errorSeverity.warning);
                                                            retVal = false;
                                                        }
                                                    }
                                                }
                                                if (f is COMdbLib.ILINSporadicFrame)
                                                {
                                                    foreach (COMdbLib.ILINFrame assignedFrame in
                                                        (f as COMdbLib.ILINSporadicFrame).AssociatedFrames)
                                                    {
                                                        if (containedFrames.Contains(assignedFrame))
                                                        {
                                                            SubmitError(scheduleTableContainer.Line,
                                                                CheckerResources.ErrorDescModellingSporadicFrameWithAssoc,
                                                                string.Format(
                                                                    CheckerResources.ErrorDescSource_4,
                                                                    LINFormat.GetOrginalName(tb.Name, ldf),
                                                                    LINFormat.GetOrginalName(assignedFrame.Name, ldf)
                                                                ),
                                                                string.Empty,
                                                                errorSeverity.warning);
                                                            retVal = false;
                                                        }
                                                    }
                                                }


                                            }
                                        }
                                        
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                retVal = CheckFailed();
            }
            return retVal;
        }
        /// <summary>
        /// checks the pid to see if is valid
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        bool PIDValid(int pid)
        {
            bool retVal = true;
            // Left-padded to 8 characters so that the bit positions in the parity helpers are
            // fixed; any pid up to 255 passes the length test below.
            string binary = Convert.ToString(pid, 2);
            while(8 > binary.Length)
            {
                binary = '0' + binary;
            }
            if (!string.IsNullOrEmpty(binary) &&
                2 < binary.Length && 9 > binary.Length)
            {
                if (!P1Valid(binary) ||
                    !P0Valid(binary))
                {
                    // Dont care is valid
                    if (pid != 255)
                    {
                        retVal = false;
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// calculates the frame ID with the given pid
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        int GetFrameID(int pid)
        {
            // 255 is returned for values wider than 8 bits, which no 6-bit identifier can produce.
            int retVal = 255;
            string binary = Convert.ToString(pid, 2);
            if (!string.IsNullOrEmpty(binary) &&
                0 < binary.Length && 9 > binary.Length)
            {
                if (6 < binary.Length)
                {
                    // The top two bits are the parity bits P0 and P1; only the lower six bits form
                    // the identifier, for example 0x3C gives 60.
                    binary = binary.Substring(binary.Length - 6);
                }
                retVal = Convert.ToInt32(binary, 2);
            }
            return retVal;
        }
        /// <summary>
        /// checks the partiy bits P0, frame ids bit 0 .. 5
        /// </summary>
        /// <param name="binary"></param>
        /// <returns></returns>
        bool P0Valid(string binary)
        {
            bool retVal = false;
            while (8 > binary.Length)
            {
                binary = '0' + binary;
            }
            // The enum value gives an index into the MSB-first string, so it must refer to a
            // string position, not a bit number.
            char p0 = binary[((int)LIN_PID_BITS.PARITY_P0)];
            bool[] frameIDBits = new bool[6];
            for (int i = 0; i < frameIDBits.Length; i++)
            {
                // The string is MSB-first, so identifier bit i is read from the end.
                frameIDBits[i] = (binary[binary.Length - 1 - i] == '1');
            }
            // P0 is the even parity of identifier bits 0, 1, 2 and 4.
            bool check_P0 = (frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_0] ^
                frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_1] ^
                frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_2] ^
                frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_4]);
            retVal = ((check_P0) == (p0 == '1'));
            return retVal;
        }
        /// <summary>
        /// checks the partiy bits P1, frame ids bit 0 .. 5
        /// </summary>
        /// <param name="binary"></param>
        /// <returns></returns>
        bool P1Valid(string binary)
        {
            bool retVal = false;
            while (8 > binary.Length)
            {
                binary = '0' + binary;
            }
            char p1 = binary[((int)LIN_PID_BITS.PARITY_P1)];
            bool[] frameIDBits = new bool[6];
            for (int i = 0; i < frameIDBits.Length; i++)
            {
                frameIDBits[i] = (binary[binary.Length - 1 - i] == '1');
            }
            // P1 is the inverted parity of identifier bits 1, 3, 4 and 5, so an identifier of 0
            // needs P1 set, as in PID 0x80.
            bool check_P1 = (!(frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_1] ^
                frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_3] ^
                frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_4] ^
                frameIDBits[(int)LIN_PARITY_BITS_FRAMEID.FRAME_ID_5]));
            retVal = ((check_P1) == (p1 == '1'));
            return retVal;
        }
        /// <summary>
        ///  Normally the jitter will be plus minus 0.05%
        /// now it is plus 15% (1 + 0.15/2) with the time we have an offset for the start of the transmission
        /// without th header to transmit the data ( this is neccassary in LIN2.1)
        /// (34 * (1+0.15)/2) We have to wait for the reach within the response space UInty the slave transmit 
        /// the response in the last moment is this frame. .
        /// In LIN2.2 the valie of 34 is given as a fixed value related to header. 
        /// The responseerrormin shall be defined in the API because the time of the response
        /// space and processing time (for defining the needed time for the jitter) can be different in
        /// the different nodes.
        /// Here the response error min is 10 seconds. And only in this time the processing time is included...
        /// 
        /// Ximportant do not change the caluclations order because only this order keeps 
        /// rounding errors in bounds
        /// </summary>
        /// <param name="frame">the given frame</param>
        /// <returns></returns>        
        double MinFrameTime(COMdbLib.ILINFrame frame, LDFReader ldf)
        {
            double retVal = 0;
            // 34 bit times at the bus baud rate; at 19200 baud this is about 1.77 ms. The result
            // is in seconds per bit, so it is in milliseconds only if the baud rate is given per
            // millisecond.
            double tHeaderMin = GetHeaderLengthMin() * GetReciBaud(ldf);
            // Ten bit times per byte, with frame.Size + 1 counting the checksum byte, so 8 data
            // bytes give 90 bit times.
            double tFrameSize = GetReciBaud(ldf) * 10 * (frame.Size + 1); // 10 per DIN LIN 2.2 A 7.2.3.5         
            retVal = tHeaderMin + tFrameSize;
            return retVal;
        }
        /// <summary>
        /// D(MIN)<= 10.4 * NData + 13.5 <=D(MAX)
        /// NData = frame size + 1
        /// HeaderMIN = 34 Bit times
        /// HeaderMAX = 47.6 Bit times
        /// Slavetolerance = 5 Bit times
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        double MaxFrameTime(COMdbLib.ILINFrame frame, LDFReader ldf)
        {
            double retVal = 0;
            if (null != ldf)
            {
                double tFrameSize = GetReciBaud(ldf) * 10 * (frame.Size + 1); // 10 per DIN LIN 2.2 A 7.2.3.5
                // The slave response tolerance is a percentage added on top of the data bytes
                // only, for example 40% of 90 bit times is 36.
                double tSlave = (tFrameSize * (GetResponseTolerance(frame) / 100));
                // 47.6 bit times by default; J2602 uses the master's value or 48 when it is 0, and
                // LIN 1.x uses 49.
                double tHeaderMax = GetHeaderLengthMax(ldf) * GetReciBaud(ldf);
                retVal = tHeaderMax + tFrameSize + tSlave; // 10 per DIN LIN 2.2 A 7.2.3.5
            }

            return retVal;
        }
        /// <summary>
        /// REciprocal Baudrate
        /// </summary>
        /// <returns></returns>
        private double GetReciBaud(LDFReader ldf)
        {
            double retVal = 0;
            if (null != ldf)
            {
                COMdbLib.ILINBus bus = CheckerDatabase.LINBus(ldf);
                if (null != bus && null != bus.LINMasterNode)
                {
                    double baud = bus.BaudRate;
                    // With a baud rate of 0 this gives infinity; the method returns 0 only when
                    // the bus or its master node is missing.
                    retVal = 1 / baud;
                }

            }
            return retVal;
        }
        /// <summary>
        /// Header MIN Lenght
        /// </summary>
        /// <returns></returns>
        private double GetHeaderLengthMin()
        {
            return 34;
        }
        /// <summary>
        /// Header MAX Lenght
        /// </summary>
        /// <returns></returns>
        private double GetHeaderLengthMax(LDFReader ldf)
        {
            double dRetVal = 0;
            if (null != ldf)
            {
                COMdbLib.ILINBus lb = CheckerDatabase.LINBus(ldf);
                if (null != lb && null != lb.LINMasterNode)
                {
                    dRetVal = 47.6;
                    if (CheckerDatabase.IsJ2602(ldf))
                    {
                        lb.LINMasterNode.GetJ2602HeaderLength(out dRetVal);
                        if (0 == dRetVal)
                        {
                            dRetVal = 48;
                        }
                    }
                    else if (CheckerDatabase.Is1xVersion(ldf))
                    {
                        dRetVal = 49;
                    }
                }

            }
            return dRetVal;
        }
        /// <summary>
        /// Gets the Response Error Tolearance of the Slas connected to the frame
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        private double GetResponseTolerance(COMdbLib.ILINFrame frame)
        {
            // Takes the largest tolerance of any transmitting node of the frame or, for sporadic
            // and event triggered frames, of their associated frames; 0 falls back to 40.
            double dRetVal = 0; // LIN 1.x tolerance is 40%
            List<COMdbLib.ILINUnconditionalFrame> frameHolder = new List<COMdbLib.ILINUnconditionalFrame>();
            if (frame is COMdbLib.ILINUnconditionalFrame)
            {
                frameHolder.Add(frame as COMdbLib.ILINUnconditionalFrame);
            }
            else if (frame is COMdbLib.ILINSporadicFrame)
            {
                COMdbLib.ILINSporadicFrame sporadicFrame = frame as COMdbLib.ILINSporadicFrame;
                foreach (COMdbLib.ILINUnconditionalFrame cf in sporadicFrame.AssociatedFrames)
                {
                    frameHolder.Add(cf);
                }
            }
            else if (frame is COMdbLib.ILINEventTriggeredFrame)
            {
                COMdbLib.ILINEventTriggeredFrame eventTriggeredFrame = frame as COMdbLib.ILINEventTriggeredFrame;
                foreach (COMdbLib.ILINUnconditionalFrame cf in eventTriggeredFrame.AssociatedFrames)
                {
                    frameHolder.Add(cf);
                }
            }
            double response_error_tolerance = 0;
            foreach (COMdbLib.ILINUnconditionalFrame cframe in frameHolder)
            {
                if (null != cframe.TxNodes)
                {
                    foreach (COMdbLib.INode node in cframe.TxNodes)
                    {
                        if (node is COMdbLib.ILINSlaveNode)
                        {
                            (node as COMdbLib.ILINSlaveNode).GetJ2602ResponseTolerance(out response_error_tolerance);
                            if (response_error_tolerance > dRetVal)
                            {
                                dRetVal = response_error_tolerance;
                            }
                        }
                        if (node is COMdbLib.ILINMasterNode)
                        {
                            (node as COMdbLib.ILINMasterNode).GetJ2602ResponseTolerance(out response_error_tolerance);
                            if (response_error_tolerance > dRetVal)
                            {
                                dRetVal = response_error_tolerance;
                            }
                        }
                    }
                }

            }
            if (0 == dRetVal)
            {
                // Standard tolerance LIN 1.x
                dRetVal = 40;
            }

            return dRetVal;
        }
    }
}
