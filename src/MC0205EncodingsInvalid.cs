/*
 * Checks every encoding type that has a valid entry in the signal encoding types section of the
 * LDF text. It warns for each linear encoding whose lower bound exceeds its upper bound. It also
 * warns once per type when the type combines more than one kind of encoding. Both warnings point
 * at the line of the type's entry. A missing LIN bus, encoding set or section lets the check pass
 * without findings.
 */
using System;
using Vector.COMdbLib;

namespace Vector.FileEditors.LINConsistencyChecker
{
    internal class MC0205EncodingsInvalid : LINModellingCheckBase
    {
        public MC0205EncodingsInvalid() : base(205)
        {
            predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool checkResult = true;
            if (CheckerDatabase.LINBus(ldf) != null)
            {
                ILDFEncodingTypeSet encTypes = CheckerDatabase.EncodingTypes(ldf);
                Container encodingsContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignalEncodingTypes);

                if (encTypes != null && encodingsContainer != null && encodingsContainer.IsValid())
                {
                    foreach (ILDFEncodingType encType in encTypes)
                    {
                        // Get the right LDF container which contains the signal encoding
                        Container foundEncContainer = encodingsContainer.FindContainer(LINFormat.GetOrginalName(encType.Name, ldf));

                        if (foundEncContainer != null && foundEncContainer.IsValid())
                        {
                            if (encType.LinearEncodings != null)
                            {
                                foreach (ILinearEncoding linEnc in encType.LinearEncodings)
                                {
                                    // Bounds are compared as long values. Each reversed range
                                    // gives its own warning, so one type can report several.
                                    long lower = linEnc.LowerBound;
                                    long upper = linEnc.UpperBound;

                                    if (lower > upper)
                                    {
                                        SubmitError(foundEncContainer.Line, CheckerResources.ErrorDescModellingSignalEncodingMinMax
                                                          , LINFormat.GetOrginalName(encType.Name, ldf)
                                                          , lower.ToString() + " <= " + CheckerResources.KeywordLINMaxValue
                                                          , errorSeverity.warning);
                                        checkResult = false;
                                    }
                                }
                            }

                            // ASCII and BCD each count as one kind, while textual and linear
                            // encodings together count as a single kind. ASCII plus a linear
                            // encoding gives 2 and a warning; textual plus linear gives 1 and no
                            // warning.
                            int separationCount = 0;
                            if (encType != null)
                            {
                                if (encType.HasASCIIEncoding == true)
                                    separationCount++;
                                if (encType.HasBCDEncoding == true)
                                    separationCount++;
                            }
                            if ((encType.TextualEncodings != null && encType.TextualEncodings.Count > 0) ||
                                (encType.LinearEncodings != null && encType.LinearEncodings.Count > 0))
                            {
                                separationCount++;
                            }

                            // A type with no encodings at all counts 0 and passes.
                            if (separationCount > 1)
                            {
                                SubmitError(foundEncContainer.Line, CheckerResources.ErrorDescModellingSignalEncodingSeparation
                                                  , LINFormat.GetOrginalName(encType.Name, ldf)
                                                  , String.Empty
                                                  , errorSeverity.warning);
                                checkResult = false;
                            }
                        }
                    }
                }
            }

            return checkResult;
        }
    }
}
