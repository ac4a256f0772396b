using System;
using System.Collections.Generic;
using System.Globalization;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Base for parameter checks; the values of a parameter are validated against constraints of
    /// type T built from the catalogue definitions.
    /// </summary>
    internal abstract class LINParameterCheckBase<T> : LINCheckBase where T : IComparable
    {
        protected LINParameterCheckBase(uint id)
            : base(id, checkType.parameter)
        {
        }

        /// <summary>
        /// Reads a number whatever the culture of the machine is.
        /// </summary>
        protected static bool TryParseDouble(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Reads a hexadecimal number written with its "0x" prefix; false for any other text.
        /// </summary>
        protected static bool TryParseHex(string text, out double value)
        {
            int hexValue = 0;
            bool parsed = text.StartsWith("0x") && int.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hexValue);
            value = hexValue;
            return parsed;
        }

        /// <summary>
        /// True when the value satisfies the constraint, or when no constraint could be built.
        /// </summary>
        protected static bool RunHelper(T value, ParameterConstraint<T> constraint)
        {
            return null == constraint || constraint.Validate(value);
        }

        /// <summary>
        /// Joins the ranges of all built constraints, so every allowed range is shown.
        /// </summary>
        protected static string PrintRange(List<ParameterConstraint<T>> constraints)
        {
            List<string> ranges = new List<string>();
            foreach (ParameterConstraint<T> constraint in constraints)
            {
                if (null != constraint)
                {
                    ranges.Add(constraint.RangeToString());
                }
            }
            return string.Join(", ", ranges);
        }
    }
}
