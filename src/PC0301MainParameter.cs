/*
 * Checks the bus baud rate from the COM database against the speed range read from the checker
 * definitions, and reports a warning on the speed property's line when the rate falls outside it.
 * The range is built only when the definition list has exactly two entries and both parse as
 * numbers. Without that range, a bus or a valid speed property, Run reports nothing and returns
 * true.
 */
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
	/// <summary>
	/// Check the Parameter Value of LDF-Speed 
	/// </summary>
	class PC0301MainParameter : LINParameterCheckBase<double>
	{
		public PC0301MainParameter()
			: base(301)
		{
			predefinedRequirements = new uint[] { 30 };
		}

		internal override bool Run(LDFReader ldf)
		{
			bool bResult = true;
			string[] speedRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.KeywordLDFSpeed);
			ParameterConstraint<double> speedConstraint = null;
			double fMin = 0;
			double fMax = 0;

			if ((null != speedRange) && (2 == speedRange.Length) &&
				TryParseDouble(speedRange[0], out fMin) && TryParseDouble(speedRange[1], out fMax))
			{
				speedConstraint = new ParameterConstraint<double>(301u, CheckerResources.KeywordLDFSpeed, true, CheckerResources.KeywordLDFKbps, fMin, fMax);
			}

			COMdbLib.ILINBus bus = CheckerDatabase.LINBus(ldf);
			if ((null != bus) && (null != speedConstraint))
			{
				Container.Prop speedProp = ldf.Model.FindProperty(CheckerResources.KeywordLDFSpeed);

				if ((null != speedProp) && speedProp.IsValid() && !RunHelper(bus.BaudRate, speedConstraint))
				{
					SubmitError(speedProp.Line, CheckerResources.ErrorDescParameterInvalid, CheckerResources.KeywordLDFSpeed,
						PrintRange(new List<ParameterConstraint<double>> { speedConstraint }), errorSeverity.warning);

					bResult = false;
				}

			}

			return bResult;
		}
	}
}
