/*
 * For SAE J2602 files only, reports slaves with configured NAD 0x6E whose node attributes block
 * lacks a valid configurable frames section. Other files return true without any test. Errors are
 * placed at the slave block's line and make the result false.
 */
namespace Vector.FileEditors.LINConsistencyChecker
{
    class FC0108ConfigurableFramesMissing : LINFormatCheckBase
    {
        public FC0108ConfigurableFramesMissing()
            : base(108)
        {
            // The base constructor sets number 108, and check 104 is listed as this check's
            // requirement.
            predefinedRequirements = new uint[] { 104 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;
            if (CheckerDatabase.IsJ2602(ldf))
            {
                result &= IsSectionPresentConsideringNAD(CheckerResources.KeywordLDFConfigurableFrames, ldf);
            }
            return result;
        }
        private bool IsSectionPresentConsideringNAD(string keyword, LDFReader ldf)
        {
            bool result = true;

            // A null reader gives CheckFailed, while a reader with a null model returns true
            // without any report.
            if (ldf != null)
            {
                if (ldf.Model != null)
                {
                    COMdbLib.ILINSlaveNodeSet slaves = CheckerDatabase.Slaves(ldf);
                    Container nodes = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
                    if (slaves != null && nodes != null && nodes.IsValid())
                    {
                        foreach (COMdbLib.ILINSlaveNode slave in slaves)
                        {
                            // Only slaves whose configured NAD equals 0x6E need the section; all
                            // other slaves are skipped.
                            if (slave.ConfiguredNAD == 0x6E)
                            {
                                Container cSlave = nodes.FindContainer(LINFormat.GetOrginalName(slave.Name, ldf));
                                if (cSlave != null && cSlave.IsValid())
                                {
                                    Container.Prop pType = cSlave.FindProperty(CheckerResources.KeywordLDFProtocol);
                                    // The protocol property must be present and valid, but its
                                    // value plays no part in this test.
                                    if (pType != null && pType.IsValid())
                                    {
                                        Container cKeyword = cSlave.FindContainer(keyword);
                                        // An absent or invalid configurable frames section is
                                        // reported as a missing main section of the slave.
                                        if (cKeyword == null || !cKeyword.IsValid())
                                        {
                                            SubmitError(cSlave.Line, CheckerResources.ErrorDescFormatMissingMainSection,
                                                        string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slave.Name, ldf), keyword),
                                                        string.Empty);
                                            result = false;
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
                result = CheckFailed();
            }
            return result;
        }

    }
}
