/*
 * Checks the size and ID of each non-diagnostic unconditional frame, and the ID of each
 * event-triggered frame, from the COM database against ranges read from the checker definitions.
 * Frames are matched to their blocks in the LDF by original name, and warnings go on the block's
 * line. The three constraints are built once per run, before the loops. A definition list is used
 * only when it has exactly the expected length and every entry parses. Run returns false when any
 * warning was submitted, and it reports nothing for frames without a valid block.
 */
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
	/// <summary>
	/// Check the Parameter Value of Frames
	/// </summary>
	class PC0303FrameParameter : LINParameterCheckBase<double>
	{
		public PC0303FrameParameter()
			: base(303)
		{
			predefinedRequirements = new uint[] { 102 };
		}

		internal override bool Run(LDFReader ldf)
		{
			bool bResult = true;

			ParameterConstraint<double> frameSizeConstraint = null;
			ParameterConstraint<double> frameIDConstraint = null;
			ParameterConstraint<double> frameIDOneConstraint = null;

			string[] frameSizeRange = null;
			string[] frameIDRange = null;
			string[] frameIDOneRange = null;

			double frameIDMin = 0;
			double frameIDMax = 0;
			double frameSizeMin = 0;
			double frameSizeMax = 0;
			double frameIDOneVal = 0;

			// Frame size uses a min/max range. Frame IDs have both a min/max range and a one-entry
			// list holding a single allowed ID.
			frameSizeRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameFrameLength);
			frameIDRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameFrameID_Range);
			frameIDOneRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameFrameID_List);

			if ((null != frameIDRange) && (2 == frameIDRange.Length) &&
				TryParseDouble(frameIDRange[0], out frameIDMin) && TryParseDouble(frameIDRange[1], out frameIDMax))
			{
				frameIDConstraint = new ParameterConstraint<double>(303u, CheckerResources.KeywordLINFrameID, true, string.Empty, frameIDMin, frameIDMax);
			}

			if ((null != frameIDOneRange) && (1 == frameIDOneRange.Length) &&
				TryParseDouble(frameIDOneRange[0], out frameIDOneVal))
			{
				frameIDOneConstraint = new ParameterConstraint<double>(303u, CheckerResources.KeywordLINFrameID, true, string.Empty, frameIDOneVal);
			}

			if ((null != frameSizeRange) && (2 == frameSizeRange.Length) &&
				TryParseDouble(frameSizeRange[0], out frameSizeMin) && TryParseDouble(frameSizeRange[1], out frameSizeMax))
			{
				frameSizeConstraint = new ParameterConstraint<double>(303u, CheckerResources.KeywordLINFrameSize, true, CheckerResources.KeywordLDFUnitBytes, frameSizeMin, frameSizeMax);
			}

			// Without a bus no frame is checked and Run returns true.
			COMdbLib.ILINBus bus = CheckerDatabase.LINBus(ldf);
			if (null != bus)
			{
				COMdbLib.ILINUnconditionalFrameSet uFrames = bus.LINUnconditionalFrames;
				Container frames = ldf.Model.FindContainer(CheckerResources.KeywordLDFFrames);

				if ((null != uFrames) && (null != frames) && (frames.IsValid()))
				{
					foreach (COMdbLib.ILINUnconditionalFrame frame in uFrames)
					{
						// Diagnostic frames skip both the size check and the ID check.
						if (!frame.IsDiagnostic)
						{
							Container uFrame = frames.FindContainer(LINFormat.GetOrginalName(frame.Name, ldf));

							if ((null != uFrame) && (uFrame.IsValid()))
							{
								// Each failing check raises its own warning, so one frame can get
								// a warning for its size and another for its ID.
								if (!RunHelper(frame.Size, frameSizeConstraint))
								{
									SubmitError(uFrame.Line, CheckerResources.ErrorDescParameterInvalid,
										string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(frame.Name, ldf), CheckerResources.KeywordLINFrameSize),
										PrintRange(new List<ParameterConstraint<double>> { frameSizeConstraint }), errorSeverity.warning);

									bResult = false;
								}

								// When IsHigherVersionThan places the LDF above the 2.0 keyword,
								// only the ID range is accepted. Otherwise an ID passes if it fits
								// the range or equals the single listed ID. One warning, printing
								// both constraints, is raised only when both fail.
								if (CheckerDatabase.IsHigherVersionThan(ldf, CheckerResources.KeywordLIN20ProtocolVersion))
								{
									if (!RunHelper(frame.ID, frameIDConstraint))
									{
										SubmitError(uFrame.Line, CheckerResources.ErrorDescParameterInvalid,
										string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(frame.Name, ldf), CheckerResources.KeywordLINFrameID),
										PrintRange(new List<ParameterConstraint<double>> { frameIDConstraint }), errorSeverity.warning);

										bResult = false;
									}
								}
								else if (!RunHelper(frame.ID, frameIDConstraint) && !RunHelper(frame.ID, frameIDOneConstraint)) // means "== false"
								{
									SubmitError(uFrame.Line, CheckerResources.ErrorDescParameterInvalid,
										string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(frame.Name, ldf), CheckerResources.KeywordLINFrameID),
										PrintRange(new List<ParameterConstraint<double>> { frameIDConstraint, frameIDOneConstraint }), errorSeverity.warning);

									bResult = false;
								}
							}
						}
					}
				}

				// Event-triggered frames are checked only against the ID range, whatever the LDF
				// version, and get no size check.
				COMdbLib.ILINEventTriggeredFrameSet eFrames = bus.LINEventTriggeredFrames;
				Container evFrames = ldf.Model.FindContainer(CheckerResources.KeywordLDFEventTriggeredFrames);

				if ((null != eFrames) && (null != evFrames) && (evFrames.IsValid()))
				{
					foreach (COMdbLib.ILINEventTriggeredFrame frame in eFrames)
					{
						Container eFrame = evFrames.FindContainer(LINFormat.GetOrginalName(frame.Name, ldf));

						if ((null != eFrame) && (eFrame.IsValid()))
						{
							if (!RunHelper(frame.ID, frameIDConstraint))
							{
								SubmitError(eFrame.Line, CheckerResources.ErrorDescParameterInvalid,
								string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(frame.Name, ldf), CheckerResources.KeywordLINFrameID),
								PrintRange(new List<ParameterConstraint<double>> { frameIDConstraint }), errorSeverity.warning);

								bResult = false;
							}
						}
					}
				}

			}

			return bResult;
		}
	}
}
