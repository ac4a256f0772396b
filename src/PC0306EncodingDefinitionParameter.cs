/*
 * Checks the bounds of the LIN database's signal encoding types against a numeric range taken from
 * the rule set. Run builds that range first, then pairs each database encoding type with its
 * container in the parsed file's signal-encoding-types section. For linear encodings both bounds
 * are checked. For textual encodings only single-value entries, whose lower and upper bounds are
 * equal, are checked. Findings point at the encoding type's container line.
 */
using Vector.COMdbLib;
using static Vector.FileEditors.LINConsistencyChecker.XmlReader;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Checks the encoding definition consistency after replacing the encodings by their symbolic names within the ECU Configuration
    /// </summary>
    internal class PC0306EncodingDefinitionParameter : LINParameterCheckBase<double>
    {
        public PC0306EncodingDefinitionParameter()
            : base(306)
        {
            this.predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;

            ParameterConstraint<double> encodingParamConstraint = null;
            string[] dataList = null;

            // The range is read before the reader is null-checked; ?. makes dataList null when ldf
            // is null, and the check below then returns.
            dataList = ldf?.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameValidEncodingTypeParam);
            double encodingParamMin, encodingParamMax;
            // The range needs exactly two parseable entries; otherwise encodingParamConstraint
            // stays null for every comparison below.
            if (dataList != null &&
                2 == dataList.Length &&
                TryParseDouble(dataList[0], out encodingParamMin) &&
                TryParseDouble(dataList[1], out encodingParamMax))
            {
                encodingParamConstraint = new ParameterConstraint<double>(308, CheckerResources.DefinitionNameScalarSignalLength, true, string.Empty, encodingParamMin, encodingParamMax);
            }
            if (ldf == null || ldf.Model == null)
            {
                return result;
            }

            ILDFEncodingTypeSet encodings = CheckerDatabase.EncodingTypes(ldf);

            // A missing database encoding set, or a missing or invalid encoding-types section in
            // the file, ends the check with a pass.
            if (encodings == null)
            {
                return result;
            }

            Container encodingsContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignalEncodingTypes);

            if (encodingsContainer == null || !encodingsContainer.IsValid())
            {
                return result;
            }
            foreach (ILDFEncodingType en in encodings)
            {
                Container encodingContr = encodingsContainer.FindContainer(LINFormat.GetOrginalName(en.Name, ldf));
                // Encoding types without a valid container in the file are skipped.
                if (encodingContr == null || !encodingContr.IsValid())
                {
                    continue;
                }

                if (en.LinearEncodings != null)
                {
                    foreach (ILinearEncoding enc in en.LinearEncodings)
                    {
                        // Lower and upper bounds are checked separately, so one linear encoding
                        // can produce two findings, labelled with the min-value and max-value
                        // keywords.
                        if (false == RunHelper(enc.LowerBound, encodingParamConstraint))
                        {
                            SubmitError(
                                            encodingContr.Line,
                                            CheckerResources.ErrorDescParameterInvalid,
                                            string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(en.Name, ldf), CheckerResources.KeywordLINMinValue),
                                            PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { encodingParamConstraint }),
                                            errorSeverity.warning);
                            result = false;
                        }
                        if (false == RunHelper(enc.UpperBound, encodingParamConstraint))
                        {
                            SubmitError(
                                            encodingContr.Line,
                                            CheckerResources.ErrorDescParameterInvalid,
                                            string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(en.Name, ldf), CheckerResources.KeywordLINMaxValue),
                                            PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { encodingParamConstraint }),
                                            errorSeverity.warning);
                            result = false;
                        }
                    }
                }
                if (en.TextualEncodings != null)
                {
                    foreach (ITextualEncoding enc in en.TextualEncodings)
                    {
                        // Textual entries that span a range, such as 2..5, are not checked; a
                        // single value such as 7..7 is checked once and labelled with the
                        // signal-value keyword.
                        if (enc.LowerBound == enc.UpperBound)
                        {
                            if (false == RunHelper(enc.LowerBound, encodingParamConstraint))
                            {
                                SubmitError(
                                                    encodingContr.Line,
                                                    CheckerResources.ErrorDescParameterInvalid,
                                                    string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(en.Name, ldf), CheckerResources.KeywordLINSignalValue),
                                                    PrintRange(new System.Collections.Generic.List<ParameterConstraint<double>> { encodingParamConstraint }),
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
