/*
 * Checks that each command slot in the file's schedule tables is allowed for the file's protocol
 * version. For each database schedule table with a valid block, Run walks the slots in order and
 * counts how many of each type it has seen. It uses that count to fetch the matching command block
 * by keyword from the table text. Most slot types are only tested with IsValidKeyword, while an
 * assign NAD block is also tested on the number of commas in its text. Each rejection is reported
 * at the block's line and makes the result false; a null reader or model gives CheckFailed.
 */
using System;
using System.Collections.Generic;
using Vector.COMdbLib;
using System.Linq;

namespace Vector.FileEditors.LINConsistencyChecker
{
    class FC0106ScheduleTableSlot : LINFormatCheckBase
    {
        public FC0106ScheduleTableSlot()
            : base(106)
        {
            // The base constructor sets number 106, and check 30 is listed as this check's
            // requirement.
            predefinedRequirements = new uint[] { 30 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;
            if (ldf != null && ldf.Model != null)
            {
                // The slots and their types come from the database, while the text block supplies
                // the line numbers and, for assign NAD, the raw command text.
                Container scheduleTables = ldf.Model.FindContainer(CheckerResources.KeywordLDFScheduleTables);
                ILINScheduleTableSet sTables = CheckerDatabase.ScheduleTables(ldf);
                if (sTables != null && scheduleTables != null && scheduleTables.IsValid())
                {
                    foreach (ILINScheduleTable sTable in sTables)
                    {
                        Container cTable = scheduleTables.FindContainer(LINFormat.GetOrginalName(sTable.Name, ldf));
                        // A table without a valid block in the text is skipped together with all
                        // its slots.
                        if (cTable != null && cTable.IsValid())
                        {
                            // Counts the slots of each type, so the n-th slot of a type is
                            // matched to the n-th command block of its keyword in the table.
                            Dictionary<LINScheduleTableSlotType, int> d_cache = new Dictionary<LINScheduleTableSlotType, int>();
                            foreach (ILINScheduleTableSlot slot in sTable.Slots)
                            {
                                // GetValueOrDefault yields 0 for a type not seen yet, so the first
                                // slot of a type gets index 1. For example, slots of types assign
                                // NAD, data dump and assign NAD get indices 1, 1 and 2. The
                                // counter restarts for each table.
                                d_cache[slot.SlotType] = d_cache.GetValueOrDefault(slot.SlotType) + 1;
                                if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_ASSIGN_NAD)
                                {
                                    // The per-type index makes a second assign NAD slot be checked
                                    // against the second assign NAD block of the table, not the
                                    // first.
                                    Container cAssignNAD = cTable.FindContainer(CheckerResources.KeywordLDFAssignNAD, d_cache[slot.SlotType]);
                                    // A missing or invalid block, or one whose text is null or
                                    // empty, is skipped without a report.
                                    if (cAssignNAD != null && cAssignNAD.IsValid() && !string.IsNullOrEmpty(cAssignNAD.GetText()))
                                    {

                                        // If IsValidKeyword rejects assign NAD for this file, the
                                        // else branch at the end reports the slot without looking
                                        // at its text.
                                        if (LINFormat.IsValidKeyword(CheckerResources.KeywordLDFAssignNAD, ldf))
                                        {
                                            // Every comma in the block text is counted. A text
                                            // with four comma-separated arguments gives 3, and a
                                            // single argument gives 0.
                                            int commaCount = cAssignNAD.GetText().Count(x => x == ','); 

                                        // Requirement : CF_18981
                                        if (CheckerDatabase.IsHigherVersionThan(ldf, CheckerResources.KeywordLIN20ProtocolVersion))
                                        {
                                            // Above LIN 2.0 the text must contain no comma at all,
                                            // so any second argument is an error.
                                            if (commaCount != 0)
                                            {
                                                SubmitError(cAssignNAD.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFAssignNAD),
                                                                string.Empty);
                                                result = false;
                                            }
                                        }
                                            // In LIN 2.x and ISO 17987-x the argument list must hold three commas
                                        else if (CheckerDatabase.Is2xVersion(ldf) || CheckerDatabase.IsISO(ldf))
                                        {
                                            // This branch is reached only by versions not above
                                            // LIN 2.0, because the higher-version test is made
                                            // first. Here a count of 3 passes and any other count
                                            // is an error.
                                            if (3 != commaCount)
                                            {
                                                SubmitError(cAssignNAD.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFAssignNAD),
                                                                string.Empty);
                                                result = false;
                                            }
                                        }
                                        else
                                        {
                                            // Any version that is neither above LIN 2.0 nor 2.x
                                            // nor ISO rejects an assign NAD slot, even when the
                                            // keyword itself was accepted.
                                            SubmitError(cAssignNAD.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                            string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFAssignNAD),
                                                            string.Empty);
                                            result = false;

                                        }
                                        }
                                        else
                                        { SubmitError(cAssignNAD.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFAssignNAD),
                                                                string.Empty);
                                            // This error comes from the rejected keyword case; the
                                            // command text is not examined on this path.
                                            result = false;
                                        }

                                    }
                                }
                                else if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_ASSIGN_FRAME_ID_RANGE)
                                {
                                    // The remaining slot types share one rule: a valid block is
                                    // reported only when its keyword is not valid for the file's
                                    // version, and its text is never examined. A missing or
                                    // invalid block is skipped.
                                    Container cRangeSlot = cTable.FindContainer(CheckerResources.KeywordLDFAssignFrameIdRange, d_cache[slot.SlotType]);
                                    if (cRangeSlot != null && cRangeSlot.IsValid() && !LINFormat.IsValidKeyword(CheckerResources.KeywordLDFAssignFrameIdRange, ldf))
                                    {
                                        SubmitError(cRangeSlot.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFAssignFrameIdRange),
                                                                string.Empty);
                                        result = false;
                                    }
                                }
                                else if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_ASSIGN_FRAME_ID)
                                {
                                    // Single frame id assignments use the same index and keyword
                                    // rule as the range assignments above.
                                    Container cSlot = cTable.FindContainer(CheckerResources.KeywordLDFAssignFrameId, d_cache[slot.SlotType]);
                                    if (cSlot != null && cSlot.IsValid() && !LINFormat.IsValidKeyword(CheckerResources.KeywordLDFAssignFrameId, ldf))
                                    {
                                        SubmitError(cSlot.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                            string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFAssignFrameId),
                                            string.Empty);
                                        result = false;
                                    }
                                }
                                else if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_CONDITIONAL_CHANGE_NAD)
                                {
                                    // A conditional NAD change is matched to its block by its
                                    // per-type index, in the same way as the other slot types.
                                    Container cCondNAD = cTable.FindContainer(CheckerResources.KeywordLDFConditionalChangeNAD, d_cache[slot.SlotType]);
                                    if (cCondNAD != null && cCondNAD.IsValid() && !LINFormat.IsValidKeyword(CheckerResources.KeywordLDFConditionalChangeNAD, ldf))
                                    {
                                        SubmitError(cCondNAD.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFConditionalChangeNAD),
                                                                string.Empty);
                                        result = false;
                                    }
                                }
                                else if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_DATA_DUMP)
                                {
                                    // Data dump slots are also counted separately, so their index
                                    // is independent of the other command types in the table.
                                    Container cDataDump = cTable.FindContainer(CheckerResources.KeywordLDFDataDump, d_cache[slot.SlotType]);
                                    if (cDataDump != null && cDataDump.IsValid() && !LINFormat.IsValidKeyword(CheckerResources.KeywordLDFDataDump, ldf))
                                    {
                                        SubmitError(cDataDump.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFDataDump),
                                                                string.Empty);
                                        result = false;
                                    }
                                }
                                else if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_FREE_FORMAT)
                                {
                                    Container cFreeFormat = cTable.FindContainer(CheckerResources.KeywordLDFFreeFormat, d_cache[slot.SlotType]);
                                    if (cFreeFormat != null && cFreeFormat.IsValid() && !LINFormat.IsValidKeyword(CheckerResources.KeywordLDFFreeFormat, ldf))
                                    {
                                        SubmitError(cFreeFormat.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFFreeFormat),
                                                                string.Empty);
                                        result = false;
                                    }
                                }
                                else if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_SAVE_CONFIGURATION)
                                {
                                    Container cSaveConfiguration = cTable.FindContainer(CheckerResources.KeywordLDFSaveConfiguration, d_cache[slot.SlotType]);
                                    if (cSaveConfiguration != null && cSaveConfiguration.IsValid() && !LINFormat.IsValidKeyword(CheckerResources.KeywordLDFSaveConfiguration, ldf))
                                    {
                                        SubmitError(cSaveConfiguration.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFSaveConfiguration),
                                                                string.Empty);
                                        result = false;
                                    }
                                }
                                else if (slot.SlotType == LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_UNASSIGN_FRAME_ID)
                                {
                                    // Slot types not named in this chain are still counted in
                                    // d_cache, but no block is looked up for them and no error is
                                    // reported.
                                    Container cUnassignFrameID = cTable.FindContainer(CheckerResources.KeywordLDFUnassignFrameID, d_cache[slot.SlotType]);
                                    if (cUnassignFrameID != null && cUnassignFrameID.IsValid() && !LINFormat.IsValidKeyword(CheckerResources.KeywordLDFUnassignFrameID, ldf))
                                    {
                                        SubmitError(cUnassignFrameID.Line, string.Format(CheckerResources.ErrorDescFormatInvalidSlot, CheckerDatabase.ProtocolVersion(ldf)),
                                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(sTable.Name, ldf), CheckerResources.KeywordLDFUnassignFrameID),
                                                                string.Empty);
                                        result = false;
                                    }
                                } 
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached only when the reader or its model is null.
                result = CheckFailed();
            }
            return result;
        }
    }
}
