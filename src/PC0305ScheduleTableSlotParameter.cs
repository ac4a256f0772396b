/*
 * Checks the parameters of assign-NAD and free-format slots in the LIN database's schedule tables
 * against ranges defined in the rule set. Run pairs each database schedule table with its
 * container in the parsed file's schedule-tables section. It then walks the table's slots in
 * order, counting the slots of each type, so that each slot finds its own command block in the
 * file. Assign-NAD slots are checked only when the bus protocol version equals
 * KeywordLIN20ProtocolVersion; the old NAD, new NAD, supplier ID and function ID are tested.
 * Free-format slots have their comma-separated data bytes parsed from the file text and checked
 * one by one against a byte range.
 */
using System.Collections.Generic;
using Vector.COMdbLib;
using static Vector.FileEditors.LINConsistencyChecker.XmlReader;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Checks the parameter LIN Schedule Table slots 'FreeFormat' and 'AssignNAD' of a LIN Schedule Table slot container 
    /// and its children based on given constraint and logs potential faults.<br/>
    /// The LIN Schedule Table slot containers are defined by the LIN database and are referenced in the ECU Configuration as constant properties and containers.<br/>
    /// The constrained parameters are defined in XLIN.
    /// </summary>
    internal class PC0305ScheduleTableSlotParameter : LINParameterCheckBase<double>
    {
        public PC0305ScheduleTableSlotParameter()
            : base(305)
        {
            this.predefinedRequirements = new uint[] { 106 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;

            // Any missing piece (the reader, the model, the database tables or a valid
            // schedule-tables section) ends the check with a pass and no findings.
            if (ldf == null || ldf.Model == null)
            {
                return result;
            }
            var schedTableList = CheckerDatabase.ScheduleTables(ldf);
            if (schedTableList == null)
            {
                return result;
            }

            Container scheduleTablesModel = ldf.Model.FindContainer(CheckerResources.KeywordLDFScheduleTables);
            if (scheduleTablesModel == null || !scheduleTablesModel.IsValid())
            {
                return result;
            }
            foreach (ILINScheduleTable schedTable in schedTableList)
            {
                Container schedTableModel = scheduleTablesModel.FindContainer(LINFormat.GetOrginalName(schedTable.Name, ldf));
                // Tables without a valid container in the file are skipped.
                if (schedTableModel == null || !schedTableModel.IsValid())
                {
                    continue;
                }
                // Counts the slots of each type, so the n-th slot of a type is matched to the
                // n-th command block of its keyword in the table.
                Dictionary<LINScheduleTableSlotType, int> d_cache = new Dictionary<LINScheduleTableSlotType, int>();
                foreach (ILINScheduleTableSlot schedSlot in schedTable.Slots)
                {
                    // GetValueOrDefault yields 0 for a type's first slot, so counting starts at 1.
                    // Example: slots AssignNAD, FreeFormat, AssignNAD get counts 1, 1 and 2, and
                    // the second assign-NAD slot looks up the second AssignNAD block.
                    d_cache[schedSlot.SlotType] = d_cache.GetValueOrDefault(schedSlot.SlotType) + 1;
                    var nadSlot = (schedSlot as IAssignNADSlot);
                    //NAD params
                    if (nadSlot != null)
                    {
                        // If the lookup by keyword and per-type count returns no valid container,
                        // this slot's NAD parameters are not checked.
                        Container nadContainer = schedTableModel.FindContainer(LINFormat.GetOrginalName(CheckerResources.KeywordLDFAssignNAD, ldf), d_cache[schedSlot.SlotType]);
                        // The NAD parameters are checked only when the bus exists and its protocol
                        // version equals KeywordLIN20ProtocolVersion; LINBus is fetched twice for
                        // this test.
                        if (nadContainer != null && nadContainer.IsValid() &&
                            CheckerDatabase.LINBus(ldf) != null && CheckerDatabase.LINBus(ldf).ProtocolVersion == CheckerResources.KeywordLIN20ProtocolVersion)
                        {
                            string nadConstraintString = string.Empty;
                            ParameterConstraint<double> nad = null, newNad = null, supplierID = null, functionID = null;

                            double nadMinG = 0;
                            double nadMaxG = 0;
                            double supIdMinG = 0;
                            double supIdMaxG = 0;
                            double funcIdMinG = 0;
                            double funcIdMaxG = 0;
                            // Slave nodes whose protocol version passes IsJ2602 take the J2602 NAD
                            // range. Every other slot, including one without a slave node, takes
                            // the general range.
                            if (nadSlot.LINSlaveNode != null && CheckerDatabase.IsJ2602(nadSlot.LINSlaveNode.ProtocolVersion))
                            {
                                nadConstraintString = CheckerResources.DefinitionNameNADJ2602;
                            }
                            else
                            {
                                nadConstraintString = CheckerResources.DefinitionNameNADGeneral;
                            }
                            // The NAD, supplier and function ranges are read from the rule set
                            // again for each assign-NAD slot.
                            var nadRange = ldf.XmlReader.GetDefinitionListByName(nadConstraintString);
                            // Each range needs a definition with exactly two parseable entries;
                            // otherwise its constraint stays null and reaches RunHelper as null.
                            if (nadRange != null &&
                                2 == nadRange.Length &&
                                TryParseDouble(nadRange[0], out nadMinG) &&
                                TryParseDouble(nadRange[1], out nadMaxG))
                            {
                                nad = new ParameterConstraint<double>(305, nadConstraintString, true, string.Empty, nadMinG, nadMaxG + 1);
                                newNad = new ParameterConstraint<double>(305, nadConstraintString, true, string.Empty, nadMinG, nadMaxG);
                            }

                            var supplierIDRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameSupplierID);
                            if (supplierIDRange != null &&
                                2 == supplierIDRange.Length &&
                                TryParseDouble(supplierIDRange[0], out supIdMinG) &&
                                TryParseDouble(supplierIDRange[1], out supIdMaxG))
                            {
                                supplierID = new ParameterConstraint<double>(305, CheckerResources.DefinitionNameSupplierID, true, string.Empty, supIdMinG, supIdMaxG + 1);
                            }

                            var functionIDRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameFunctionID);
                            if (functionIDRange != null &&
                                2 == functionIDRange.Length &&
                                TryParseDouble(functionIDRange[0], out funcIdMinG) &&
                                TryParseDouble(functionIDRange[1], out funcIdMaxG))
                            {
                                functionID = new ParameterConstraint<double>(305, CheckerResources.DefinitionNameFunctionID, true, string.Empty, funcIdMinG, funcIdMaxG + 1);
                            }

                            //NAD
                            uint nadVal = 0;
                            // The old NAD is read by ref into nadVal, which starts at 0, and is
                            // checked against nad; the new NAD below is checked against newNad
                            // instead.
                            nadSlot.GetOldNAD(ref nadVal);
                            if (false == RunHelper(nadVal, nad))
                            {
                                // All four findings of a slot point at the assign-NAD container's
                                // line.
                                SubmitError(
                                                nadContainer.Line,
                                                CheckerResources.ErrorDescParameterInvalidNodeParam,
                                                string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFAssignNAD, CheckerResources.KeywordLINNAD),
                                                PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { nad }),
                                                errorSeverity.warning);
                                result = false;
                            }
                            //NewNAD
                            uint newNadVal = 0;
                            nadSlot.GetNewNAD(ref newNadVal);
                            if (false == RunHelper(newNadVal, newNad))
                            {
                                SubmitError(
                                                nadContainer.Line,
                                                CheckerResources.ErrorDescParameterInvalidNodeParam,
                                                string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFAssignNAD, CheckerResources.KeywordLINNAD),
                                                PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { newNad }),
                                                errorSeverity.warning);
                                result = false;
                            }
                            //Supplier ID
                            uint supplierIDVal = 0;
                            // The supplier and function IDs are read the same way, each into a
                            // value that starts at 0.
                            nadSlot.GetSupplierID(ref supplierIDVal);
                            if (false == RunHelper(supplierIDVal, supplierID))
                            {
                                SubmitError(
                                                nadContainer.Line,
                                                CheckerResources.ErrorDescParameterInvalid,
                                                string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFAssignNAD, CheckerResources.KeywordLINSupplierID),
                                                PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { supplierID }),
                                                errorSeverity.warning);
                                result = false;
                            }
                            //Function ID
                            uint funcIDVal = 0;
                            nadSlot.GetFunctionID(ref funcIDVal);
                            if (false == RunHelper(funcIDVal, functionID))
                            {
                                SubmitError(
                                                nadContainer.Line,
                                                CheckerResources.ErrorDescParameterInvalid,
                                                string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFAssignNAD, CheckerResources.KeywordLINFunctionID),
                                                PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { functionID }),
                                                errorSeverity.warning);
                                result = false;
                            }
                        }
                    }

                    //FF params
                    var freeSlot = (schedSlot as IFreeFormatSlot);
                    if (freeSlot != null)
                    {
                        // Free-format slots are matched with the same per-type count, using the
                        // FreeFormat keyword.
                        Container freeSlotContainer = schedTableModel.FindContainer(LINFormat.GetOrginalName(CheckerResources.KeywordLDFFreeFormat, ldf), d_cache[schedSlot.SlotType]);
                        if (freeSlotContainer != null && freeSlotContainer.IsValid())
                        {
                            // The data bytes come from the container's text in the file, not from
                            // the database slot; blank text means nothing is checked.
                            string freeFormatText = freeSlotContainer.GetText();
                            if (!string.IsNullOrWhiteSpace(freeFormatText))
                            {
                                // Empty entries are removed, so "1,,2" yields two entries, and the
                                // second one, 2, is named D2.
                                string[] bytes = freeFormatText.Split(
                                            new char[] { ',' },
                                            System.StringSplitOptions.RemoveEmptyEntries);

                                if (bytes != null)
                                {
                                    var byteValueCheckList = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionIntForByte);
                                    ParameterConstraint<double> paramConstraint = null;

                                    double ffMinG = 0;
                                    double ffMaxG = 0;
                                    if (byteValueCheckList != null &&
                                        2 == byteValueCheckList.Length &&
                                        TryParseDouble(byteValueCheckList[0], out ffMinG) &&
                                        TryParseDouble(byteValueCheckList[1], out ffMaxG))
                                    {
                                        // Without a two-entry parseable byte range,
                                        // paramConstraint stays null and parsed bytes are not
                                        // range-checked, but unreadable entries are still
                                        // reported.
                                        paramConstraint = new ParameterConstraint<double>(305, string.Empty, true, string.Empty, ffMinG, ffMaxG);
                                    }

                                    int count = 0;
                                    foreach (string b in bytes)
                                    {
                                        // count is incremented before anything else, so entries
                                        // are named from D1 upward in the order they appear.
                                        count++;
                                        double dataByteValue = 0;
                                        bool parsed = false;
                                        // Entries containing "0x" are read as hexadecimal;
                                        // one that is not hex digits after the prefix is
                                        // reported as not readable.
                                        if (b.Trim().Contains("0x"))
                                        {
                                            parsed = TryParseHex(b.Trim(), out dataByteValue);
                                        }
                                        else if (TryParseDouble(b.Trim(), out dataByteValue))
                                        {
                                            parsed = true;
                                        }
                                        if (parsed)
                                        {
                                            if (paramConstraint != null)
                                            {
                                                if (false == RunHelper(dataByteValue, paramConstraint))
                                                {
                                                    SubmitError(
                                                                    freeSlotContainer.Line,
                                                                    CheckerResources.ErrorDescParameterInvalid,
                                                                    string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFFreeFormat, "D" + count),
                                                                    PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { paramConstraint }),
                                                                    errorSeverity.warning);
                                                    result = false;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // An unreadable entry is reported with only its D-name
                                            // as source and no range text.
                                            SubmitError(
                                                            freeSlotContainer.Line,
                                                            CheckerResources.ErrorDescParameterInvalid,
                                                            "D" + count,
                                                            string.Empty,
                                                            errorSeverity.warning);
                                            result = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
