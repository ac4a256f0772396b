/*
 * Reports node attribute entries that a LIN 2.x or ISO file must not hold. Run takes the master
 * and slaves from the database and finds each node's block by name inside the node attributes
 * section of the parsed text. Any valid block for the master is an error. For a slave, each
 * property and sub-section name is checked against the keywords allowed for the protocol value
 * written in that block. Each property inside a sub-section is checked for whether it may carry a
 * value, based on the slave's protocol version from the database. Every finding goes through
 * SubmitError and makes the result false.
 */
namespace Vector.FileEditors.LINConsistencyChecker
{
    class FC0103InvalidNodeParts : LINFormatCheckBase
    {
        public FC0103InvalidNodeParts()
            : base(103)
        {
            // The base constructor sets number 103, and check 102 is listed as this check's
            // requirement.
            predefinedRequirements = new uint[] { 102 };
        }

        internal override bool Run(LDFReader ldf)
        {
            // The result starts true and later becomes false or the CheckFailed value; a false
            // value is never set back to true.
            bool result =true;
            
            // Files that are neither LIN 2.x nor ISO skip every test and return true.
            if (CheckerDatabase.Is2xVersion(ldf) || CheckerDatabase.IsISO(ldf))
            {
            // The else branch further down belongs to this null test, so CheckFailed is reached
            // only for a 2.x or ISO file whose reader or model is null.
            if (ldf != null && ldf.Model != null)
            {
                COMdbLib.ILINSlaveNodeSet slaves = CheckerDatabase.Slaves(ldf);
                COMdbLib.ILINMasterNode master = CheckerDatabase.Master(ldf);

                // Node blocks are looked up by the name GetOrginalName gives for the database
                // node; a node without a valid block is skipped without a report.
                Container nodes = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
                if (nodes != null && nodes.IsValid())
                {
                    #region check for master

                    if (master != null)
                    {
                        // A valid master block is reported as an error by itself; the message is
                        // the format resource filled with the file's language version.
                        Container cMaster = nodes.FindContainer(LINFormat.GetOrginalName(master.Name, ldf));
                        if (cMaster != null && cMaster.IsValid())
                        {
                            SubmitError(cMaster.Line, string.Format(CheckerResources.ErrorDescFormatMasterNodeAttributes, CheckerDatabase.LanguageVersion(ldf)),
                                        string.Format(CheckerResources.ErrorDescSource_3, CheckerResources.KeywordLDFNodeAttributes, LINFormat.GetOrginalName(master.Name, ldf)),
                                        string.Empty);
                            result =false;
                        }
                    }
                    #endregion

                    #region check for slaves

                    if (slaves != null)
                    {
                        foreach (COMdbLib.ILINSlaveNode slave in slaves)
                        {
                            Container cSlave = nodes.FindContainer(LINFormat.GetOrginalName(slave.Name, ldf));
                            if (cSlave != null && cSlave.IsValid())
                            {
                                Container.Prop pType = cSlave.FindProperty(CheckerResources.KeywordLDFProtocol);
                                // Slaves without a valid protocol property are skipped, because
                                // that property's value selects which keywords IsPartValid
                                // accepts.
                                if (pType != null && pType.IsValid())
                                {
                                    foreach (Container.Prop prop in cSlave.Props)
                                    {
                                        // The &= operator does not short-circuit, so every
                                        // property is checked and reported even after an earlier
                                        // one failed.
                                        result &= IsPartValid(prop.Name, prop.Value, prop.Line, LINFormat.GetOrginalName(slave.Name, ldf), ldf,pType.Value);
                                    }
                                    foreach (Container section in cSlave.Containers)
                                    {
                                        // Sub-section names go through the same keyword test as
                                        // property names, using the overload that takes no value.
                                        result &= IsPartValid(section.Name, section.Line, LINFormat.GetOrginalName(slave.Name, ldf), ldf,pType.Value);
                                        if (section.IsValid())
                                        {
                                            foreach (Container.Prop prop in section.Props)
                                            {//section -> configurable frames
                                                // The version test uses the slave's protocol version
                                                // from the database, while the message shows the
                                                // protocol text from the block. For LIN 2.1 or 2.2,
                                                // any property that has a value is an error.
                                                if ((!string.IsNullOrEmpty(prop.Value)) && (slave.ProtocolVersion == CheckerResources.KeywordLIN22ProtocolVersion || slave.ProtocolVersion == CheckerResources.KeywordLIN21ProtocolVersion))
                                                {   
                                                    //frame ids not allowed for lin21/lin22
                                                    SubmitError(prop.Line, string.Format(CheckerResources.ErrorDescrFormatMessageIDsConfigurableFrames, pType.Value),
                                                                string.Format(CheckerResources.ErrorDescSource_3, CheckerResources.KeywordLDFConfigurableFrames, LINFormat.GetOrginalName(prop.Name, ldf)),
                                                                string.Empty);
                                                    result =false;
                                                    // continue moves on to the next property; the LIN
                                                    // 2.0 test below needs an empty value, so it could
                                                    // not match this property anyway.
                                                    continue;
                                                }
                                                // For LIN 2.0 the reverse holds: a property with a
                                                // null or empty value is reported as missing frame
                                                // ids.
                                                if ((string.IsNullOrEmpty(prop.Value)) && (slave.ProtocolVersion == CheckerResources.KeywordLIN20ProtocolVersion))
                                                {
                                                    //frame ids missing for lin20
                                                    SubmitError(prop.Line, CheckerResources.ErrorDescrFormatMessageIDsMissingConfigurableFrames,
                                                    string.Format(CheckerResources.ErrorDescSource_3, CheckerResources.KeywordLDFConfigurableFrames, LINFormat.GetOrginalName(prop.Name, ldf)),
                                                                  string.Empty);
                                                    result =false;
                                                }
                                                
                                            }
                                        }
                                    }                                    
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            else
            {
                // Reached only when the reader or its model is null.
                result = CheckFailed();
            }
            }
            return result;
        }

        /// <summary>
        /// check for invalid node attribute (master or slave)
        /// </summary>
        private bool IsPartValid(string name, string value, int line, string nodeName, LDFReader ldf, string version)
        {
            // Reports the part, with the node name and the part name, when IsValidKeyword rejects
            // the name for the given protocol version.
            bool result =true;
            if (!LINFormat.IsValidKeyword(name, ldf, version, false))
            {
                SubmitError(line, string.Format(CheckerResources.ErrorDescFormatInvalidNodeProperty, version), string.Format(CheckerResources.ErrorDescSource_2, nodeName, name), string.Empty);
                result =false;
            }
            return result;
        }

        /// <summary>
        /// check for invalid node attribute (master or slave)
        /// </summary>
        private bool IsPartValid(string name, int line, string nodeName, LDFReader ldf, string version)
        {
            // Same test and message as the overload above; this one serves sub-section names,
            // which carry no value.
            bool result = true;
                if (!LINFormat.IsValidKeyword(name, ldf, version, false))
                {
                    SubmitError(line, string.Format(CheckerResources.ErrorDescFormatInvalidNodeProperty, version), string.Format(CheckerResources.ErrorDescSource_2, nodeName, name), string.Empty);
                    result =false;
                }
                return result;
        }
    }

}
