/*
 * Warns about signals whose special values are a byte array yet which also have linear or textual
 * encodings, but only when the bus protocol version equals
 * CheckerResources.KeywordLIN20ProtocolVersion. Each signal is first looked up by name in the
 * signals section of the LDF text, and signals without a valid entry there are skipped.
 */
using System;
using Vector.COMdbLib;

namespace Vector.FileEditors.LINConsistencyChecker
{
    internal class MC0204SignalsInvalid : LINModellingCheckBase
    {
        public MC0204SignalsInvalid() : base(204)
        {
            predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool checkResult = true;
            // Without a LIN bus nothing is checked, and the check passes with no finding.
            if (CheckerDatabase.LINBus(ldf) != null)
            {
                ISignalSet signals = CheckerDatabase.Signals(ldf);
                Container signalsContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignals);

                // A missing signal set or signals section also lets the check pass without
                // findings.
                if (signals != null && signalsContainer != null && signalsContainer.IsValid())
                {
                    foreach (ISignal sig in signals)
                    {
                        // Get the right LDF container which contains the signal
                        Container foundSignalsContainer = signalsContainer.FindContainer(LINFormat.GetOrginalName(sig.Name, ldf));

                        if (foundSignalsContainer != null && foundSignalsContainer.IsValid())
                        {
                            if (sig.LDFSignalSpecialValues.IsByteArray)
                            {
                                if (sig.HasLinearEncodings || sig.HasTextualEncodings)
                                {
                                    if (CheckerDatabase.LINBus(ldf).ProtocolVersion == CheckerResources.KeywordLIN20ProtocolVersion)
                                    {
                                        // The warning is placed at the line of the signal's entry
                                        // and names the signal.
                                        SubmitError(foundSignalsContainer.Line, CheckerResources.ErrorDescModellingEncodedByteArraySignal, LINFormat.GetOrginalName(sig.Name, ldf), String.Empty, errorSeverity.warning);
                                        checkResult = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return checkResult;
        }
    }
}
