/*
 * Checks each LIN slave node's parameters from the COM database against numeric ranges read from
 * the checker definitions. Errors are reported on lines inside the node's block in the LDF node
 * attributes. For every node, Run rebuilds the constraints, because the NAD and P2min definition
 * keys depend on the node's protocol version. It then checks the configured and initial NAD, the
 * supplier, function and variant IDs, P2min and the configurable-frame message IDs, using
 * GetMessageIDList and GetAllowedMessageIDs. Checking continues after a failure, and any reported
 * problem makes Run return false.
 */
using System.Collections.Generic;

namespace Vector.FileEditors.LINConsistencyChecker
{
	/// <summary>
	/// Check the Parameter Value of Slave Node Parameter
	/// </summary>
	class PC0302SlaveParameter : LINParameterCheckBase<double>
	{
		public PC0302SlaveParameter()
			: base(302)
		{
			predefinedRequirements = new uint[] { 103 };
		}

		/// <summary>
		/// Returns true only when no check submits an error. A bus with no slave node set is
		/// skipped silently, and so is any node whose block is missing or invalid in the node
		/// attributes.
		/// </summary>
		internal override bool Run(LDFReader ldf)
		{
			bool bResult = true;

			COMdbLib.ILINBus bus = CheckerDatabase.LINBus(ldf);

			if (null != bus)
			{
				COMdbLib.ILINSlaveNodeSet slaveNodes = bus.LINSlaveNodes;
				Container ldfNodeAttributes = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);

				if ((null != slaveNodes) && (null != ldfNodeAttributes) && (ldfNodeAttributes.IsValid()))
				{
					string nadKey;
					string p2MinKey;

					foreach(COMdbLib.ILINSlaveNode slveNode in slaveNodes)
					{
						// check NAD
						nadKey = string.Empty;
						p2MinKey = string.Empty;
						// Every constraint starts null for each node. A definition list counts
						// only when it has the expected length, two entries for a min/max range or
						// one for a single value, and every entry parses. Otherwise the constraint
						// stays null and is passed to RunHelper as it is.
						ParameterConstraint<double> nadGeneral = null, nadUserDef = null, nadBroadCast = null, nadFunctional = null, supplierID = null, functionID = null, variantID = null, p2MinConstraint = null, messageIDRange = null;

						string[] nadGeneralRange = null, nadUserDefRange = null, nadBroadCastRange = null, nadFunctionalRange = null, supplierIDRange = null, functionIDRange = null, variantIDRange = null, p2MinRange = null, messageIDRangeRange = null;

						double nadGeneralMin = 0, nadGeneralMax = 0, nadUserDefMin = 0, nadUserDefMax = 0, nadBroadCastVal = 0, nadFunctionalVal = 0, supplierIDMin = 0, supplierIDMax = 0, functionIDMin = 0, functionIDMax = 0, variantIDMin = 0, variantIDMax = 0, p2MinMin = 0, p2MinMax = 0, messageIDRangeMin = 0, messageIDRangeMax = 0;

						// For a J2602 node only the J2602 NAD range is read. The user-defined,
						// broadcast and functional lists stay null, so the NAD checks below fall
						// straight through to the general-range test.
						if (slveNode.ProtocolVersion.Contains(CheckerResources.KeywordLINJ2602ProtocolVersion))
						{
							nadKey = CheckerResources.DefinitionNameNADJ2602;
						}
						else
						{
							nadKey = CheckerResources.DefinitionNameNADGeneral;
							nadUserDefRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameNADUserDefined);
							nadBroadCastRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameNADBroadcast);
							nadFunctionalRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameNADFunctional);
						}

						nadGeneralRange = ldf.XmlReader.GetDefinitionListByName(nadKey);
						if ((null != nadGeneralRange) && (2 == nadGeneralRange.Length) &&
							TryParseDouble(nadGeneralRange[0], out nadGeneralMin) && TryParseDouble(nadGeneralRange[1], out nadGeneralMax))
						{
							nadGeneral = new ParameterConstraint<double>(302u, nadKey, true, string.Empty, nadGeneralMin, nadGeneralMax);
						}

						if ((null != nadUserDefRange) && (2 == nadUserDefRange.Length) &&
							TryParseDouble(nadUserDefRange[0], out nadUserDefMin) && TryParseDouble(nadUserDefRange[1], out nadUserDefMax))
						{
							nadUserDef = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameNADUserDefined, true, string.Empty, nadUserDefMin, nadUserDefMax);
						}

						if ((null != nadBroadCastRange) && (1 == nadBroadCastRange.Length) &&
							TryParseDouble(nadBroadCastRange[0], out nadBroadCastVal))
						{
							// Broadcast and functional NADs are single values, read from one-entry
							// definition lists.
							nadBroadCast = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameNADBroadcast, true, string.Empty, nadBroadCastVal);
						}

						if ((null != nadFunctionalRange) && (1 == nadFunctionalRange.Length) &&
							TryParseDouble(nadFunctionalRange[0], out nadFunctionalVal))
						{
							nadFunctional = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameNADFunctional, true, string.Empty, nadFunctionalVal);
						}

						// supplier ID

						supplierIDRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameSupplierID);
						if ((null != supplierIDRange) && (2 == supplierIDRange.Length) &&
							TryParseDouble(supplierIDRange[0], out supplierIDMin) && TryParseDouble(supplierIDRange[1], out supplierIDMax))
						{
							supplierID = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameSupplierID, true, string.Empty, supplierIDMin, supplierIDMax);
						}

						// function ID

						functionIDRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameFunctionID);
						if ((null != functionIDRange) && (2 == functionIDRange.Length) &&
							TryParseDouble(functionIDRange[0], out functionIDMin) && TryParseDouble(functionIDRange[1], out functionIDMax))
						{
							functionID = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameFunctionID, true, string.Empty, functionIDMin, functionIDMax);
						}

						variantIDRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameVariant);
						if ((null != variantIDRange) && (2 == variantIDRange.Length) &&
							TryParseDouble(variantIDRange[0], out variantIDMin) && TryParseDouble(variantIDRange[1], out variantIDMax))
						{
							variantID = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameVariant, true, string.Empty, variantIDMin, variantIDMax);
						}

						// P2min uses the as-of-2.1 key only when the protocol version equals the
						// 2.1 or 2.2 keyword exactly. Any other version string, J2602 included,
						// takes the up-to-2.0 key.
						if ((CheckerResources.KeywordLIN21ProtocolVersion == slveNode.ProtocolVersion) || (CheckerResources.KeywordLIN22ProtocolVersion == slveNode.ProtocolVersion))
						{
							p2MinKey = CheckerResources.DefinitionNameP2minAsOf21;
						}
						else // 2.0 or earlier or ISO9141-2 or SAE-J1850
						{
							p2MinKey = CheckerResources.DefinitionNameP2minUpTo20;
						}

						p2MinRange = ldf.XmlReader.GetDefinitionListByName(p2MinKey);
						if ((null != p2MinRange) && (2 == p2MinRange.Length) &&
							TryParseDouble(p2MinRange[0], out p2MinMin) && TryParseDouble(p2MinRange[1], out p2MinMax))
						{
							p2MinConstraint = new ParameterConstraint<double>(302u, p2MinKey, true, string.Empty, p2MinMin, p2MinMax);
						}

						messageIDRangeRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNameMessageIDRange);
						if ((null != messageIDRangeRange) && (2 == messageIDRangeRange.Length) &&
							TryParseDouble(messageIDRangeRange[0], out messageIDRangeMin) && TryParseDouble(messageIDRangeRange[1], out messageIDRangeMax))
						{
							messageIDRange = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameMessageIDRange, true, string.Empty, messageIDRangeMin, messageIDRangeMax);
						}

						// The node block is looked up by the name GetOrginalName returns for the
						// database name and the LDF, and every error for this node points at a
						// line inside that block.
						Container slveNodeContainer = ldfNodeAttributes.FindContainer(LINFormat.GetOrginalName(slveNode.Name, ldf));

						if ((slveNodeContainer != null) && (slveNodeContainer.IsValid()))
						{

							#region NAD

							Container.Prop propConfiguredNAD = slveNodeContainer.FindProperty(CheckerResources.KeywordLDFConfiguredNAD);
							if ((null != propConfiguredNAD) && (propConfiguredNAD.IsValid()))
							{
								// The four NAD branches form one chain, so each NAD gets at most
								// one report and the order decides which. A user-defined NAD gives
								// only a notification with no range text, and a broadcast or
								// functional NAD gives a warning. Only a NAD that matches none of
								// these is tested against the general range. For example, a NAD
								// equal to the broadcast value is reported as broadcast even if it
								// also lies in the general range.
								if ((null != nadUserDef) && RunHelper(slveNode.ConfiguredNAD, nadUserDef))
								{
									SubmitError(propConfiguredNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParamUserDefined,
										CheckerResources.KeywordLINNAD, string.Empty, errorSeverity.notification);

									bResult = false;
								}
								else if ((null != nadBroadCast) && RunHelper(slveNode.ConfiguredNAD, nadBroadCast))
								{
									SubmitError(propConfiguredNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParamBroadcast,
										CheckerResources.KeywordLINNAD, PrintRange(new List<ParameterConstraint<double>> { nadGeneral, nadUserDef }), errorSeverity.warning);

									bResult = false;
								}
								else if ((null != nadFunctional) && RunHelper(slveNode.ConfiguredNAD, nadFunctional))
								{
									SubmitError(propConfiguredNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParamFunctional,
										CheckerResources.KeywordLINNAD, PrintRange(new List<ParameterConstraint<double>> { nadGeneral, nadUserDef }), errorSeverity.warning);

									bResult = false;
								}
								else if (!RunHelper(slveNode.ConfiguredNAD, nadGeneral)) // means "== false"
								{
									// Warnings print the general and user-defined ranges together
									// as the allowed values.
									SubmitError(propConfiguredNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParam,
										CheckerResources.KeywordLINNAD, PrintRange(new List<ParameterConstraint<double>> { nadGeneral, nadUserDef }), errorSeverity.warning);

									bResult = false;
								}
							}

							// initial NAD

							Container.Prop propInitialNAD = slveNodeContainer.FindProperty(CheckerResources.KeywordLDFInitialNAD);
							if ((null != propInitialNAD) && (propInitialNAD.IsValid()))
							{
								uint initialNAD = 0;
								// The initial NAD is read through a ref parameter into a local
								// that starts at 0. It then goes through the same chain as the
								// configured NAD, reported on the initial NAD's own line.
								slveNode.GetInitialNAD(ref initialNAD);

								if ((null != nadUserDef) && RunHelper(initialNAD, nadUserDef))
								{
									SubmitError(propInitialNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParamUserDefined,
										CheckerResources.KeywordLINNAD, string.Empty, errorSeverity.notification);

									bResult = false;
								}
								else if ((null != nadBroadCast) && RunHelper(initialNAD, nadBroadCast))
								{
									SubmitError(propInitialNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParamBroadcast,
										CheckerResources.KeywordLINNAD, PrintRange(new List<ParameterConstraint<double>> { nadGeneral, nadUserDef }), errorSeverity.warning);

									bResult = false;
								}
								else if ((null != nadFunctional) && RunHelper(initialNAD, nadFunctional))
								{
									SubmitError(propInitialNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParamFunctional,
										CheckerResources.KeywordLINNAD, PrintRange(new List<ParameterConstraint<double>> { nadGeneral, nadUserDef }), errorSeverity.warning);

									bResult = false;
								}
								else if (!RunHelper(initialNAD, nadGeneral)) // means "== false"
								{
									SubmitError(propInitialNAD.Line, CheckerResources.ErrorDescParameterInvalidNodeParam,
										CheckerResources.KeywordLINNAD, PrintRange(new List<ParameterConstraint<double>> { nadGeneral, nadUserDef }), errorSeverity.warning);

									bResult = false;
								}
							}

							#endregion

							#region ID

							Container.Prop propProductID = slveNodeContainer.FindProperty(CheckerResources.KeywordLDFProductID);
							if ((null != propProductID) && (propProductID.IsValid()))
							{
								uint iD = 0;
								// The supplier, function and variant IDs are checked
								// independently, so one product ID line can get up to three
								// warnings. iD is reset to 0 before each getter call.
								slveNode.GetSupplierID(ref iD);

								if (!RunHelper(iD, supplierID))
								{
									SubmitError(propProductID.Line, CheckerResources.ErrorDescParameterInvalid,
										string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFProductID, CheckerResources.KeywordLINSupplierID),
										PrintRange(new List<ParameterConstraint<double>> { supplierID }), errorSeverity.warning);

									bResult = false;
								}

								iD = 0;
								slveNode.GetFunctionID(ref iD);

								if (!RunHelper(iD, functionID))
								{
									SubmitError(propProductID.Line, CheckerResources.ErrorDescParameterInvalid,
										string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFProductID, CheckerResources.KeywordLINFunctionID),
									PrintRange(new List<ParameterConstraint<double>> { functionID }), errorSeverity.warning);

									bResult = false;
								}

								iD = 0;
								slveNode.GetVariant(ref iD);

								if (!RunHelper(iD, variantID))
								{
									SubmitError(propProductID.Line, CheckerResources.ErrorDescParameterInvalid,
										string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFProductID, CheckerResources.KeywordLINVariant),
									PrintRange(new List<ParameterConstraint<double>> { variantID }), errorSeverity.warning);

									bResult = false;
								}
							}

							double p2Min = 0;
							// P2min is read from the database before the property lookup, but it
							// is checked only when the node block has a valid P2min property.
							slveNode.GetP2Min(ref p2Min);
							Container.Prop propP2Min = slveNodeContainer.FindProperty(CheckerResources.KeywordLDFP2min);
							if ((null != propP2Min) && (propP2Min.IsValid()) && !RunHelper(p2Min, p2MinConstraint))
							{
								SubmitError(propP2Min.Line, CheckerResources.ErrorDescParameterInvalid,
									string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slveNode.Name, ldf), CheckerResources.KeywordLDFP2min),
									PrintRange(new List<ParameterConstraint<double>> { p2MinConstraint }), errorSeverity.warning);

								bResult = false;
							}

							#endregion

							#region MessageID

							Container propconfigureFrames = slveNodeContainer.FindContainer(CheckerResources.KeywordLDFConfigurableFrames);
							if ((null != propconfigureFrames) && (propconfigureFrames.IsValid()))
							{
								// The allowed IDs depend on the configured NAD. The configured IDs
								// come from the block's entries in order, with entries that did
								// not parse given as -1.
								double[] allowedMessageID = GetAllowedMessageIDs(ldf, slveNode.ConfiguredNAD);
								double[] configuredMessageIDs = GetMessageIDList(propconfigureFrames, ldf);

								if (CheckerDatabase.IsJ2602(slveNode.ProtocolVersion))
								{
									// NAD 110 is exempt from both J2602 message-ID checks, here
									// and in the loop below.
									if (slveNode.ConfiguredNAD != 110u)
									{
										// Only the counts are compared here. For example, 5
										// configured IDs against 4 allowed for a NAD in the
										// four-ID list gives one warning on the block's line.
										if (allowedMessageID.Length < configuredMessageIDs.Length)
										{
											SubmitError(propconfigureFrames.Line,
											CheckerResources.ErrorDescParameterToManyMessageID,
											string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFConfigurableFrames, CheckerResources.KeywordLINMessageID),
											string.Empty, errorSeverity.warning);

											bResult = false;
										}
									}
								}

								// The J2602 position mismatch below is reported only once per
								// node, on the first entry that differs.
								bool alreadyReportedOnce = false;

								for (int iIndex = 0; iIndex < configuredMessageIDs.Length; iIndex++)
								{
									// configuredMessageIDs was built from the same Props in order
									// and can only have lost trailing entries, so iIndex still
									// names the matching property.
									Container.Prop propMessageIDRange = propconfigureFrames.Props[iIndex];

									// Negative values, such as the -1 given to entries that did
									// not parse, skip every check for that entry.
									if ((null != propMessageIDRange) && (propMessageIDRange.IsValid()) &&
										(!string.IsNullOrEmpty(propMessageIDRange.Value)) &&
										(0 <= configuredMessageIDs[iIndex]))
									{
										if (!RunHelper(configuredMessageIDs[iIndex], messageIDRange))
										{
											SubmitError(propMessageIDRange.Line, CheckerResources.ErrorDescParameterInvalid,
												string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFConfigurableFrames, CheckerResources.KeywordLINMessageID),
												PrintRange(new List<ParameterConstraint<double>> { messageIDRange }), errorSeverity.warning);

											bResult = false;
										}

										if (CheckerDatabase.IsJ2602(slveNode.ProtocolVersion))
										{
											if (slveNode.ConfiguredNAD != 110u)
											{
												if (null != slveNode.ConfigurableFrames)
												{
													// Each configurable frame whose original name equals
													// the entry's name must have a frame ID equal to the
													// configured message ID. The single-value constraint
													// holds that frame ID.
													foreach (COMdbLib.IConfigurableFrame configFrame in slveNode.ConfigurableFrames)
													{
														if (null != configFrame.LINFrame)
														{
															if (propMessageIDRange.Name == LINFormat.GetOrginalName(configFrame.LINFrame.Name, ldf))
															{
																ParameterConstraint<double> frameIDConstraint = new ParameterConstraint<double>(302u, CheckerResources.DefinitionNameSupplierID, true, string.Empty, configFrame.LINFrame.ID);
																if ((null != frameIDConstraint) && !RunHelper(configuredMessageIDs[iIndex], frameIDConstraint))
																{
																	SubmitError(propMessageIDRange.Line, CheckerResources.ErrorDescParameterInvalidDueToFrameID,
																		string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFConfigurableFrames, CheckerResources.KeywordLINMessageID),
																		PrintRange(new List<ParameterConstraint<double>> { frameIDConstraint }), errorSeverity.warning);

																	bResult = false;
																}
															}
														}
													}
												}

												// Compares position by position with the allowed
												// list. For example, allowed 16 to 19 against
												// configured 16, 18 differ at index 1. Entries past
												// the end of the allowed list are not compared.
												if (!alreadyReportedOnce && (iIndex < allowedMessageID.Length) && (allowedMessageID[iIndex] != configuredMessageIDs[iIndex]))
												{
													SubmitError(propMessageIDRange.Line, CheckerResources.ErrorDescParameterMessageIDCorrespondJ2602Rules,
													string.Format(CheckerResources.ErrorDescSource_1, CheckerResources.KeywordLDFConfigurableFrames, CheckerResources.KeywordLINMessageID),
													string.Empty, errorSeverity.warning);

													bResult = false;
													alreadyReportedOnce = true;
												}
											}

										}
									}

								}
							}

							#endregion

						}
					}
				}
			}

			return bResult;
		}

		/// <summary>
		/// Returns the message IDs a NAD may use. The NAD is matched against the four-, eight- and
		/// sixteen-ID NAD lists in that order, and the first list that contains it sets the count.
		/// A NAD in none of them yields an empty array.
		/// </summary>
		public double[] GetAllowedMessageIDs(LDFReader ldf, uint nad)
		{
			List<double> allowedMessageIDs = new List<double>();
			int numOfMessageIDs = 0;

			string[] nadRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNADWithOnly4);
			// Matching is by exact string equality with the NAD's decimal text.
			foreach (string oneNAD in nadRange)
			{
				if (oneNAD == nad.ToString())
				{
					numOfMessageIDs = 4;
					break;
				}
			}

			if (0 == numOfMessageIDs)
			{
				nadRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNADWithOnly8);
				foreach (string oneNAD in nadRange)
				{
					if (oneNAD == nad.ToString())
					{
						numOfMessageIDs = 8;
						break;
					}
				}
			}

			if (0 == numOfMessageIDs)
			{
				nadRange = ldf.XmlReader.GetDefinitionListByName(CheckerResources.DefinitionNADWithOnly16);
				foreach (string oneNAD in nadRange)
				{
					if (oneNAD == nad.ToString())
					{
						numOfMessageIDs = 16;
						break;
					}
				}
			}

			//---- calculate allowed message ID ----//
			for (int i = 0; i < numOfMessageIDs; i++)
			{
				// IDs are consecutive, starting at (nad - 96) * 4. For example, NAD 100 in the
				// four-ID list gives 16, 17, 18 and 19.
				allowedMessageIDs.Add((ulong)(((nad - 96u) * 4u) + i));
			}

			return allowedMessageIDs.ToArray();
		}

		/// <summary>
		/// Parses each entry of the configurable-frames block as a message ID, keeping one value
		/// per property in order, so callers can index Props with the same position.
		/// </summary>
		public double[] GetMessageIDList(Container configFramesContainer, LDFReader ldf)
		{
			List<double> messageIDs = new List<double>();

			if ((null != configFramesContainer) && (configFramesContainer.IsValid()))
			{
				int lineCount = configFramesContainer.Props.Count;
				double value = -1;

				for (int iIndex = 0; iIndex < lineCount; iIndex++)
				{
					Container.Prop propMessageIDRange = configFramesContainer.Props[iIndex];

					if ((null != propMessageIDRange) && (propMessageIDRange.IsValid()) &&
						(!string.IsNullOrEmpty(propMessageIDRange.Value)))
					{
						// Any value containing "0x" is parsed as hex, and the rest as a plain
						// number; a failed parse stores -1.
						if (propMessageIDRange.Value.Contains("0x"))
						{
							// Malformed hex falls back to -1.
							if (!TryParseHex(propMessageIDRange.Value, out value))
							{
								value = -1;
							}
						}
						else if (!TryParseDouble(propMessageIDRange.Value, out value))
						{
							value = -1;
						}
					}

					messageIDs.Add(value);
				}
			}

			// For J2602, trailing IDs strictly between 55 and 60 (56 to 59) are dropped from the
			// end until one outside that band is met. For example, 16, 17, 56, 57 becomes 16, 17,
			// while 56, 17 stays whole. Only the tail is trimmed, which keeps the positions of the
			// remaining values in step with Props.
			if (CheckerDatabase.IsJ2602(ldf))
			{
				for (int iIdx = messageIDs.Count - 1; iIdx >= 0; iIdx--)
				{
					if ((55 < messageIDs[iIdx]) && (60 > messageIDs[iIdx]))
					{
						messageIDs.RemoveAt(iIdx);
					}
					else
					{
						break;
					}
				}
			}

			return messageIDs.ToArray();
		}
	}
}
