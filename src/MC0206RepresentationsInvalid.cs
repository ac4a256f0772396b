/*
 * Warns when a signal is assigned in more than one signal representation entry of the LDF text.
 * For each encoding type, the entry of the same name in the representations section is read, and
 * each of its property values is taken as an assigned signal name. A name already seen, in this or
 * an earlier entry, is reported at the property's own line. Representations whose name matches no
 * encoding type are not read.
 */
using System;
using Vector.COMdbLib;
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
    internal class MC0206RepresentationsInvalid : LINModellingCheckBase
    {
        public MC0206RepresentationsInvalid() : base(206)
        {
            predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool checkResult = true;
            if (CheckerDatabase.LINBus(ldf) != null)
            {
                ILDFEncodingTypeSet encTypes = CheckerDatabase.EncodingTypes(ldf);
                ISignalSet signals = CheckerDatabase.Signals(ldf);
                Container representationsContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignalRepresentations);

                if (encTypes != null && representationsContainer != null && representationsContainer.IsValid())
                {
                    // The list is shared across all encoding types, so a signal listed under Enc1
                    // and then Enc2 is reported only at its Enc2 line, and the first assignment
                    // stays silent. Names are compared with ordinary case-sensitive string
                    // equality.
                    List<String> assignedSignals = new List<String>();

                    foreach (ILDFEncodingType encType in encTypes)
                    {
                        // Get the right LDF container which contains the signal representation
                        Container foundRepContainer = representationsContainer.FindContainer(LINFormat.GetOrginalName(encType.Name, ldf));

                        // The signal set is only tested for null; when it is missing, no
                        // representation is read.
                        if (signals != null && foundRepContainer != null && foundRepContainer.IsValid())
                        {
                            foreach (Container.Prop pr in foundRepContainer.Props)
                            {
                                // Check for multiple assignments of signals
                                if (assignedSignals.Contains(pr.Value))
                                {
                                    SubmitError(pr.Line, CheckerResources.ErrorDescModellingSignalRepresentationMultiAssign
                                                       , pr.Value
                                                       , String.Empty
                                                       , errorSeverity.warning);
                                    checkResult = false;
                                }
                                else
                                {
                                    assignedSignals.Add(pr.Value);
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
