/*
 * Reports mandatory node attribute parts that a slave's block leaves out. Run walks the keyword
 * table from the XML reader. For each mandatory keyword whose parent section is node attributes,
 * it calls IsPropertyPresent or IsSectionPresent, depending on the keyword's type. Both helpers
 * visit each database slave that has a valid block and a valid protocol property. They report the
 * keyword as missing only when IsValidKeyword accepts it for that protocol. Only slave nodes are
 * visited.
 */
using System;

namespace Vector.FileEditors.LINConsistencyChecker
{
    class FC0104MandatoryNodePartsMissing : LINFormatCheckBase
    {
        public FC0104MandatoryNodePartsMissing()
            : base(104)
        {
            // The base constructor sets number 104, and check 103 is listed as this check's
            // requirement.
            predefinedRequirements = new uint[] { 103 };
        }

        /// <summary>
        /// check for missing mandatory node attributes (master or slave)
        /// </summary>
        internal override bool Run(LDFReader ldf)
        {
            bool result = true;
            // Each mandatory keyword causes a full pass over the slaves, so a slave that lacks two
            // mandatory keywords gets two separate errors.
            foreach (XmlReader.Keyword key in ldf.XmlReader.Keywords)
            {
                if (key.IsMandatory && key.ParentSection == CheckerResources.KeywordLDFNodeAttributes)
                {
                    // Keywords of any other type are ignored, even when they are mandatory.
                    if (key.Type == XmlReader.KeywordType.Property)
                    {
                        // The &= operator still calls the helper after a failure, so every missing
                        // part gets reported.
                        result &= IsPropertyPresent(key.Name, ldf);
                    }
                    if (key.Type == XmlReader.KeywordType.Section)
                    {
                        result &= IsSectionPresent(key.Name, ldf);
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// check for missing mandatory node attributes (master or slave)
        /// </summary>
        private bool IsPropertyPresent(string keyword, LDFReader ldf)
        {
            bool result = true;
            // A null reader or model gives the CheckFailed value instead of a report.
            if (ldf != null && ldf.Model != null)
            {
                COMdbLib.ILINSlaveNodeSet slaves = CheckerDatabase.Slaves(ldf);
                Container nodes = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
                if (slaves != null && nodes != null && nodes.IsValid())
                {
                    foreach (COMdbLib.ILINSlaveNode slave in slaves)
                    {
                        Container cSlave = nodes.FindContainer(LINFormat.GetOrginalName(slave.Name, ldf));
                        if (cSlave != null && cSlave.IsValid())
                        {
                            Container.Prop pType = cSlave.FindProperty(CheckerResources.KeywordLDFProtocol);
                            // Both properties are looked up before the protocol test; the keyword
                            // lookup is only used when the protocol is valid.
                            Container.Prop pKeyword = cSlave.FindProperty(keyword);
                            if (pType != null && pType.IsValid())
                            {
                                // A property that is absent or invalid counts as missing. It is
                                // reported only when IsValidKeyword accepts the keyword for the
                                // protocol written in the block, so keywords that do not apply to
                                // that protocol are not required.
                                if (pKeyword == null || !pKeyword.IsValid())
                                {
                                    if(LINFormat.IsValidKeyword(keyword,ldf,pType.Value,true))
                                    {
                                       // The error points at the slave block's line, since a
                                       // missing property has no line of its own.
                                       SubmitError(cSlave.Line, CheckerResources.ErrorDescFormatMissingMainProperty,
                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slave.Name, ldf), keyword),
                                                string.Empty);
                                        result =false;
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

        /// <summary>
        /// check for missing mandatory node attributes (master or slave)
        /// </summary>
        private bool IsSectionPresent(string keyword, LDFReader ldf)
        {
            bool result = true;

            // A null reader gives CheckFailed, while a reader with a null model returns true
            // without any report.
            if (ldf != null)
            {
                if(ldf.Model !=null)
                { 
                COMdbLib.ILINSlaveNodeSet slaves = CheckerDatabase.Slaves(ldf);
                Container nodes = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
                if (slaves != null && nodes != null && nodes.IsValid())
                {
                    foreach (COMdbLib.ILINSlaveNode slave in slaves)
                    {
                        Container cSlave = nodes.FindContainer(LINFormat.GetOrginalName(slave.Name, ldf));
                        if (cSlave != null && cSlave.IsValid())
                        {
                            Container.Prop pType = cSlave.FindProperty(CheckerResources.KeywordLDFProtocol);
                            // Here the protocol and keyword tests come before the lookup, so a
                            // section that does not apply to the slave's protocol is never
                            // searched for.
                            if (pType != null && pType.IsValid() && LINFormat.IsValidKeyword(keyword, ldf, pType.Value, true))
                            {
                                Container cKeyword = cSlave.FindContainer(keyword);
                                if (cKeyword == null || !cKeyword.IsValid())
                                {
                                    // An absent or invalid sub-section is reported at the slave
                                    // block's line.
                                    SubmitError(cSlave.Line, CheckerResources.ErrorDescFormatMissingMainSection,
                                                string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slave.Name, ldf), keyword),
                                                string.Empty);
                                    result = false;
                                }
                            }
                        }
                    }
                }}
            }
            else
            {
                result = CheckFailed();
            }
            return result;
        }

    }
}
