/*
 * Holds the format checks, which compare the top-level names of a parsed LIN description file with
 * the keyword rules of the XML rule set. LINFormatCheckBase fixes the check type to format and
 * offers a shortcut that submits findings as warnings. FC0101InvalidParts walks the model's
 * containers and properties and flags each name the rules reject for the file's protocol version.
 * FC0102MandatoryPartsMissing walks the rule set's mandatory top-level keywords and flags each one
 * the model lacks or holds in an invalid form. Both checks return false once any finding is
 * submitted, yet still visit every item, so one run reports all findings.
 */
using System;
using static Vector.FileEditors.LINConsistencyChecker.XmlReader;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Base of the format checks: a derived check passes only its numeric id, and the base supplies
    /// checkType.format.
    /// </summary>
    internal abstract class LINFormatCheckBase : LINCheckBase
    {
        protected LINFormatCheckBase(uint id)
            :
            base(id, checkType.format)
        {
        }

        /// <summary>
        /// Submits a format finding as a warning.
        /// </summary>
        internal LINCheckError SubmitError(int line, string errorDesc, string errorSource, string errorConstraint)
        {
            // Always passes errorSeverity.warning to the base overload, so findings submitted
            // through this shortcut carry no other severity.
            return SubmitError(line, errorDesc, errorSource, errorConstraint, errorSeverity.warning);
        }
    }

    /// <summary>
    /// Invalid section and property check. <br/>
    /// Checks ResLIN Containers and Properties for Name Validity
    /// </summary>
    /// <remarks>Derived from E204, E205, E208 of the E900 LIN checks</remarks>
    internal class FC0101InvalidParts : LINFormatCheckBase
    {
        public FC0101InvalidParts()
            :
            base(101)
        {
            this.predefinedRequirements = new uint[] { 30 };
        }

        internal override bool Run(LDFReader ldf)
        {
            var result = true;

            // The &= operator evaluates IsPartValid on every item even after a failure, so one run
            // submits a finding for each invalid name instead of stopping at the first.
            foreach (var container in ldf.Model.Containers)
            {
                result &= IsPartValid(container.Name, container.Line, ldf);
            }
            foreach (var property in ldf.Model.Props)
            {
                // Properties use the overload that takes the value, which reports with the
                // main-property message instead of the main-section message.
                result &= IsPartValid(property.Name, property.Value, property.Line, ldf);
            }
            return result;
        }

        private bool IsPartValid(String name, int line, LDFReader ldf)
        {
            bool result = true;
            if (string.IsNullOrEmpty(name) == false &&
                0 < line &&
                LINFormat.IsValidKeyword(name, ldf) == false)
            {
                SubmitError(line, string.Format(CheckerResources.ErrorDescFormatInvalidMainSection, CheckerDatabase.ProtocolVersion(ldf)), name, string.Empty, errorSeverity.warning);
                result = false;
            }
            return result;
        }

        private bool IsPartValid(String name, string value, int line, LDFReader ldf)
        {
            bool result = true;
            if (string.IsNullOrEmpty(name) == false &&
                0 < line &&
                LINFormat.IsValidKeyword(name, ldf) == false)
            {
                SubmitError(line, string.Format(CheckerResources.ErrorDescFormatInvalidMainProperty, CheckerDatabase.ProtocolVersion(ldf)), name, string.Empty, errorSeverity.warning);
                result = false;
            }
            return result;
        }
    }

    /// <summary>
    /// Mandatory main sections and properties missing.<br/>
    /// Checks whether all mandatory top-level sections and properties are present.
    /// </summary>
    /// <remarks>
    /// Derived from E203, E216, E217, E219, E520, E521, E522, E523, E524, E525, and E526 of the E900 LIN checks
    /// </remarks>
    internal class FC0102MandatoryPartsMissing : LINFormatCheckBase
    {
        public FC0102MandatoryPartsMissing()
            :
            base(102)
        {
            this.predefinedRequirements = new uint[] { 30 };
        }

        internal override bool Run(LDFReader ldf)
        {
            bool result = true;
            // Only keywords that are mandatory and have no parent section are examined; nested
            // mandatory keywords are not looked at here.
            foreach (var keyword in ldf.XmlReader.Keywords)
            {
                if (true == keyword.IsMandatory &&
                    true == string.IsNullOrEmpty(keyword.ParentSection))
                {
                    // A keyword that is neither a property nor a section passes through both tests
                    // unchanged.
                    if (keyword.Type == KeywordType.Property)
                    {
                        result &= IsPropertyPresent(keyword.Name, ldf);
                    }
                    if (keyword.Type == KeywordType.Section)
                    {
                        result &= IsSectionPresent(keyword.Name, ldf);
                    }
                }
            }
            return result;
        }

        private bool IsPropertyPresent(String keyword, LDFReader ldf)
        {
            var result = true;
            if (ldf != null && ldf.Model != null)
            {
                // Keywords not mandatory for the file's protocol version are not required, even if
                // the rule set marks them mandatory for another version.
                if (LINFormat.IsValidKeyword(keyword, ldf, CheckerDatabase.ProtocolVersion(ldf), true) == true)
                {
                    var property = ldf.Model.FindProperty(keyword);
                    if (property == null || property.IsValid() == false)
                    {
                        // A missing item has no source line, so -1 is passed as the line.
                        SubmitError(-1, CheckerResources.ErrorDescFormatMissingMainProperty, keyword, string.Empty, errorSeverity.warning);
                        result = false;
                    }
                }
            }
            else
            {
                // Without a reader or a model, the outcome comes from CheckFailed instead of a
                // presence test.
                result = CheckFailed();
            }
            return result;
        }

        private bool IsSectionPresent(String keyword, LDFReader ldf)
        {
            var result = true;
            if (ldf != null && ldf.Model != null)
            {
                if (LINFormat.IsValidKeyword(keyword, ldf, CheckerDatabase.ProtocolVersion(ldf), true) == true)
                {
                    var container = ldf.Model.FindContainer(keyword);
                    // A section that exists but fails IsValid counts as missing and gets the same
                    // finding as an absent one.
                    if (container == null || container.IsValid() == false)
                    {

                        SubmitError(-1, CheckerResources.ErrorDescFormatMissingMainSection, keyword, string.Empty, errorSeverity.warning);
                        result = false;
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
