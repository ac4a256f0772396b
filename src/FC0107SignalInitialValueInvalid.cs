/*
 * Checks that each signal's initial value has the number of comma-separated items its kind allows.
 * For every database signal with a valid block in the signals section, the item count of the init
 * value is compared with the signal size parsed from that block. Byte-array signals need one item
 * per 8 bits of size, and other signals may have at most one item. Mismatches are reported at the
 * signal block's line.
 */
using System;
using System.Globalization;

namespace Vector.FileEditors.LINConsistencyChecker
{
    class FC0107SignalInitialValueInvalid : LINFormatCheckBase
    {
        public FC0107SignalInitialValueInvalid()
            : base(107)
        {
            // The base constructor sets number 107, and check 102 is listed as this check's
            // requirement.
            predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;
            COMdbLib.ISignalSet signals = CheckerDatabase.Signals(ldf);
            Container signalsContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignals);
            if (signals != null && signalsContainer != null && signalsContainer.IsValid())
            {
                foreach (COMdbLib.ISignal signal in signals)
                {
                    Container signalContainer = signalsContainer.FindContainer(LINFormat.GetOrginalName(signal.Name, ldf));
                    if (signalContainer != null && signalContainer.IsValid())
                    {
                        // count stays 0 when the initial value is missing or empty, and signalSize
                        // stays 0 when the size cannot be parsed.
                        double count = 0;
                        double signalSize = 0;
                        Container.Prop pInitialValue = signalContainer.FindProperty(CheckerResources.KeywordLINInitValue);
                        Container.Prop pSignalSize = signalContainer.FindProperty(CheckerResources.KeywordLINSignalSize);
                        if (pInitialValue != null && pInitialValue.IsValid() && !string.IsNullOrEmpty(pInitialValue.Value))
                        {
                            // Splitting on commas counts items, so "1, 2, 3" gives 3, and a
                            // trailing comma adds one more, empty item.
                            count = pInitialValue.Value.Split(',').Length;
                        }
                        if (pSignalSize != null)
                        {
                            // The en culture and NumberStyles.Number keep the parse independent of
                            // the machine's locale; this style also accepts thousands separators.
                            double.TryParse(pSignalSize.Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en"), out signalSize);
                        }
                        if (signal.LDFSignalSpecialValues.IsByteArray)
                        {
                            // The comparison is made in doubles. A size of 16 needs 2 items, while
                            // a size that is not a multiple of 8, such as 12, gives 1.5, which no
                            // item count can equal. With no init value and no parsable size, both
                            // are 0 and the test passes.
                            if (count != (signalSize/8))
                            {
                                SubmitError(signalContainer.Line, CheckerResources.ErrorDescFormatInvalidInitialValue, 
                                    string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(signal.Name, ldf), CheckerResources.KeywordLINInitValue),
                                                                    string.Empty);
                                result = false;
                            }
                        }
                        else if (count > 1)
                        {
                            SubmitError(signalContainer.Line, CheckerResources.ErrorDescFormatInvalidInitialValue, 
                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(signal.Name, ldf), CheckerResources.KeywordLINInitValue),
                                                                string.Empty);
                            result = false;
                        }
                    }
                }
            }
            return result;
        }
    }
}
