/*
 * Compares each signal of the LIN database with the rule set's signal-length definitions and with
 * limits on the signal's init value, and warns where they disagree. Run first builds the size
 * constraints from the rule set: a list of allowed byte-array lengths and a start-end range for
 * scalar lengths. It then pairs each database signal with its container in the parsed file's
 * signals section, reads the size property there, and branches on whether the database marks the
 * signal as a byte array. Init values are checked only after the size passes. Their limits come
 * from the signal's bit count and, for scalar signals with encodings, from the encoding ranges.
 */
using System;
using System.Collections.Generic;
using Vector.COMdbLib;
using static Vector.FileEditors.LINConsistencyChecker.XmlReader;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Checks the parameter consistency of a LIN Signal container and its children based on given constraint and logs potential faults.<br/>
    /// The signal container and its children are defined by the LIN database and are referenced in the ECU Configuration as constant properties and containers.<br/>
    /// The constrained parameters are defined in XLIN.
    /// 
    /// </summary>
    internal class PC0304SignalParameter : LINParameterCheckBase<double>
    {
        public PC0304SignalParameter()
            : base(304)
        {
            // 102 is the id that FC0102MandatoryPartsMissing passes to its base.
            this.predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;
            ParameterConstraint<double> minSizeValueByte = null;
            ParameterConstraint<double> minSizeValueScalar = null;
            ParameterConstraint<double> initValueByte = null;
            ParameterConstraint<double> initValueScalar = null;
            string[] dataList = null;
            // Collects only the byte-array lengths that parse as numbers; entries that do not
            // parse are dropped without a finding.
            var validByteArraySignalValue = new List<double>();

            var byteArraySignalLength = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameByteArraySignalLength);
            double buffer;
            if (byteArraySignalLength != null)
            {
                foreach (string byteArraySignalValue in byteArraySignalLength)
                {
                    buffer = 0;
                    if (TryParseDouble(byteArraySignalValue, out buffer))
                    {
                        validByteArraySignalValue.Add(buffer);
                    }
                }
                // Built whenever the definition list exists, even when no entry parsed, in which
                // case the array of allowed values is empty.
                minSizeValueByte = new ParameterConstraint<double>(304, CheckerResources.DefinitionNameByteArraySignalLength, true, CheckerResources.KeywordLDFUnitBit, validByteArraySignalValue.ToArray());
            }

            dataList = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameScalarSignalLength);
            double scalarStart, scalarEnd;
            // The scalar range is used only when the definition has exactly two entries and both
            // parse; otherwise minSizeValueScalar stays null.
            if (dataList != null &&
                2 == dataList.Length &&
                TryParseDouble(dataList[0], out scalarStart) &&
                TryParseDouble(dataList[1], out scalarEnd))
            {
                minSizeValueScalar = new ParameterConstraint<double>(308, CheckerResources.DefinitionNameScalarSignalLength, true, string.Empty, scalarStart, scalarEnd);
            }

            //Signal length
            Container signals = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignals);

            var signalList = CheckerDatabase.Signals(ldf);
            // Without database signals or a valid signals section there is nothing to pair, and
            // the check passes with no findings.
            if (signalList == null || signals == null || !signals.IsValid())
            {
                return result;
            }

            foreach (ISignal dbSignal in signalList)
            {
                // Database signals that have no valid container in the file, or no valid size
                // property, are skipped without a finding.
                var foundSignal = signals.FindContainer(LINFormat.GetOrginalName(dbSignal.Name, ldf));
                if (foundSignal == null || !foundSignal.IsValid())
                {
                    continue;
                }
                var signalSize = foundSignal.FindProperty(CheckerResources.KeywordLINSignalSize);
                if (signalSize == null || !signalSize.IsValid())
                {
                    continue;
                }

                // Size findings and byte-array init findings point at the size property's line;
                // scalar init findings and encoding findings use the signal container's line
                // instead.
                int line = signalSize.Line;
                double size = 0;
                TryParseDouble(signalSize.Value, out size);
                if (dbSignal.LDFSignalSpecialValues.IsByteArray)    //Byte array
                {
                    // If no byte-array definition list existed, minSizeValueByte is still null
                    // here.
                    if (false == RunHelper(size, minSizeValueByte))
                    {
                        SubmitError(
                                        line,
                                        CheckerResources.ErrorDescParameterInvalid,
                                        string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(dbSignal.Name, ldf), CheckerResources.KeywordLINSignalSize),
                                        PrintRange(new List<ParameterConstraint<double>> { minSizeValueByte }),
                                        errorSeverity.warning);
                        result = false;
                    }
                    else
                    {
                        double initMinValue = 0;
                        // Each byte of a byte-array init value must fit in 0 to 2^8 - 1 = 255.
                        double initMaxValue = Math.Pow(2, 8) - 1;
                        initValueByte = new ParameterConstraint<double>(304, CheckerResources.KeywordLINInitValue, true, string.Empty,
                                                                                              initMinValue, initMaxValue);
                        // The number of init bytes read is the bit count divided by 8 and
                        // truncated: 24 bits give 3 bytes, and 12 bits give 1, so bits beyond the
                        // last whole byte are not read.
                        int instanceSize = (int)(dbSignal.Bitcount / 8);
                        for (uint i = 0; i < instanceSize; i++)
                        {
                            byte resultValue = 0;
                            // Each byte is read by index into resultValue, which starts at 0 for
                            // every index; each failing byte produces its own finding.
                            dbSignal.LDFSignalSpecialValues.GetByteArrayInitValueByIndex(i, ref resultValue);
                            if (false == RunHelper(resultValue, initValueByte))
                            {
                                SubmitError(
                                            line,
                                            CheckerResources.ErrorDescParameterInvalid,
                                            string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(dbSignal.Name, ldf), CheckerResources.KeywordLINInitValue),
                                            PrintRange(new List<ParameterConstraint<double>> { initValueByte }),
                                            errorSeverity.warning);
                                result = false;
                            }
                        }
                    }
                }
                else                                    //Scalar
                {
                    // Scalar sizes are checked against the start-end range, which is null here if
                    // that definition was unusable.
                    if (false == RunHelper(size, minSizeValueScalar))
                    {
                        SubmitError(
                                        line,
                                        CheckerResources.ErrorDescParameterInvalid,
                                        string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(dbSignal.Name, ldf), CheckerResources.KeywordLINSignalSize),
                                        PrintRange(new List<ParameterConstraint<double>> { minSizeValueScalar }),
                                        errorSeverity.warning);
                        result = false;
                    }
                    else
                    {
                        double initMinValue = 0;
                        // The largest value the signal's bits can hold: a 4-bit signal gives 2^4 -
                        // 1 = 15, so init values 0 to 15 pass.
                        double initMaxValue = Math.Pow(2, dbSignal.Bitcount) - 1;
                        initValueScalar = new ParameterConstraint<double>(304, CheckerResources.KeywordLINInitValue, true, string.Empty,
                                                                                             initMinValue, initMaxValue);
                        // The init value compared here comes from the database signal, not from
                        // text in the file.
                        if (false == RunHelper(dbSignal.LDFSignalSpecialValues.InitValue, initValueScalar))
                        {

                            SubmitError(
                                        foundSignal.Line,
                                        CheckerResources.ErrorDescParameterInvalid,
                                        string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(dbSignal.Name, ldf), CheckerResources.KeywordLINInitValue),
                                        PrintRange(new List<ParameterConstraint<double>> { initValueScalar }),
                                        errorSeverity.warning);
                            result = false;
                        }
                        // With encodings, the init value must also fall into at least one
                        // encoding. Each result is OR-ed into thisRes, so a single match is
                        // enough.
                        if (dbSignal.HasLinearEncodings || dbSignal.HasTextualEncodings)
                        {
                            bool thisRes = false;
                            var encodings = new List<ParameterConstraint<double>>();
                            if (dbSignal.LinearEncodingAccess != null &&
                                dbSignal.LinearEncodingAccess.LinearEncodings != null)
                            {
                                foreach (ILinearEncoding enc in dbSignal.LinearEncodingAccess.LinearEncodings)
                                {
                                    long lowerBound = enc.LowerBound;
                                    long upperBound = enc.UpperBound;
                                    ParameterConstraint<double> initValueEnc = null;
                                    // An encoding with equal bounds becomes a single-value
                                    // constraint, and any other encoding becomes a range. Example:
                                    // encodings 0..3 and 10..10 accept init value 10 but reject 5.
                                    if (lowerBound == upperBound)
                                    {
                                        initValueEnc = new ParameterConstraint<double>(304, CheckerResources.KeywordLINInitValue, true, string.Empty,
                                                                                      lowerBound);
                                    }
                                    else
                                    {
                                        initValueEnc = new ParameterConstraint<double>(304, CheckerResources.KeywordLINInitValue, true, string.Empty,
                                                                              lowerBound, upperBound);
                                    }
                                    thisRes |= RunHelper(dbSignal.LDFSignalSpecialValues.InitValue, initValueEnc);
                                    // Every constraint tried is collected, so the finding's range
                                    // text lists all encodings.
                                    encodings.Add(initValueEnc);
                                }
                            }

                            // Textual encodings are handled like the linear ones and add to the
                            // same thisRes and the same list.
                            if (dbSignal.TextualEncodingAccess != null && dbSignal.TextualEncodingAccess.TextualEncodings != null)
                            {
                                foreach (ITextualEncoding enc in dbSignal.TextualEncodingAccess.TextualEncodings)
                                {
                                    long lowerBound = enc.LowerBound;
                                    long upperBound = enc.UpperBound;
                                    ParameterConstraint<double> initValueEnc = null;
                                    if (lowerBound == upperBound)
                                    {
                                        initValueEnc = new ParameterConstraint<double>(304, CheckerResources.KeywordLINInitValue, true, string.Empty,
                                                                                      lowerBound);
                                    }
                                    else
                                    {
                                        initValueEnc = new ParameterConstraint<double>(304, CheckerResources.KeywordLINInitValue, true, string.Empty,
                                                                              lowerBound, upperBound);
                                    }
                                    thisRes |= RunHelper(dbSignal.LDFSignalSpecialValues.InitValue, initValueEnc);
                                    encodings.Add(initValueEnc);
                                }
                            }

                            // If the flags report encodings but neither list is available,
                            // encodings stays empty and thisRes stays false, so a finding is still
                            // submitted.
                            if (false == thisRes)
                            {
                                SubmitError(
                                    foundSignal.Line,
                                    CheckerResources.ErrorDescParameterInvalidDueToEncoding,
                                    string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(dbSignal.Name, ldf), CheckerResources.KeywordLINInitValue),
                                    PrintRange(encodings),
                                    errorSeverity.warning);
                                result = false;
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
