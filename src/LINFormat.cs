using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Vector.FileEditors.LINConsistencyChecker
{
	/// <summary>
	/// This class handles three parts:
	/// - Give back signal-name without channel postfix.
	/// - Checks if there a valid keyword for a LIN-version.
	/// - Checks, if mandatory keyword are corresponding to the confiugration. 
	/// </summary>
	internal class LINFormat
	{
		/// <summary>
		/// Output a name without postfix.
		/// </summary>
		/// <param name="name">Signal-name</param>
		/// <param name="ldf">The current LDFReader</param>
		/// <returns>Return the original signal-name.</returns>
		public static string GetOrginalName(string name, LDFReader ldf)
		{
			COMdbLib.ILINBus bus = CheckerDatabase.LINBus(ldf);
			if (bus != null)
			{
				string postfix = string.Empty;
				bus.GetLINChannelPostfix(ref postfix);
				// The underscore is added before matching. If the postfix from the bus is empty,
				// only a single trailing "_" is stripped.
				postfix = "_" + postfix;
				// check if this name ends with the channel-postfix ("...._LIN1")
				if (name.EndsWith(postfix))
				{
					// remove postfix from the name and give back
					name = name.Substring(0, name.Length - postfix.Length);
				}
			}
			return name;
		}

		/// <summary>
		/// Checks, if this name is a valid keyword, reading from XML-file.
		/// </summary>
		/// <param name="name">Keyword which needs to check</param>
		/// <param name="ldf">The current LDFReader</param>
		/// <returns>True, if it is a valid LDF-keyword, otherwise false.</returns>
		public static bool IsValidKeyword(string name, LDFReader ldf)
		{
			// False is also returned when there is no reader or keyword list.
			if (ldf != null && ldf.XmlReader != null)
			{
				List<XmlReader.Keyword> keywordList = ldf.XmlReader.Keywords;
				// if the keyword-list is not empty
				if (keywordList != null)
				{
					// check every keyword with the given name
					foreach (XmlReader.Keyword keyword in keywordList.Where(x => x.Name == name))
					{
						// check the valid version
						foreach (string protVersion in keyword.ValidVersions)
						{
							// take the current protocol-version
							string currentProtocolVersion = CheckerDatabase.ProtocolVersion(ldf);
							if (protVersion == currentProtocolVersion)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Checks, if this name is a valid keyword, reading from XML-file
		/// and has at least one of the version.
		/// </summary>
		/// <param name="name">Name of the keyword which needs to check</param>
		/// <param name="version">Protocol-version which needs to check</param>
		/// <param name="ldf">The current LDFReader</param>
		/// <returns>True, if it is a valid LDF-keyword, otherwise false.</returns>
		public static bool IsValidKeyword(string name, LDFReader ldf, string version, bool hasToBeMandatory)
		{
			if (ldf != null && ldf.XmlReader != null)
			{
				List<XmlReader.Keyword> keywordList = ldf.XmlReader.Keywords;
				if (keywordList != null)
				{
					// all keyword with the name
					IEnumerable<XmlReader.Keyword> result = keywordList.Where(x => x.Name == name);
					if (hasToBeMandatory)
					{
						// With hasToBeMandatory set, only entries marked mandatory are counted. A
						// non-mandatory entry with the same name does not make the result true.
						result = result.Where(x => x.IsMandatory);
					}
					foreach (XmlReader.Keyword keyword in result)
					{
						foreach (string protVersion in keyword.ValidVersions)
						{
							if (protVersion == version)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// With two versions as a parameter, it compares both, if they are corrsponding 
		/// versions.
		/// </summary>
		/// <param name="languageVersion">The value "LIN_language_version" as a parameter.</param>
		/// <param name="protocolVersion">The value "LIN_protocol_version" as a parameter.</param>
		/// <returns>True, if both are corrsponding versions, otherwise false.</returns>
		public static bool AreCorrespondingVersions(string languageVersion, string protocolVersion)
		{
			bool corresponding = false;		// default value
			if (!string.IsNullOrEmpty(languageVersion) && !string.IsNullOrEmpty(protocolVersion))
			{
				// there will be special version, which has to be converted to corresponding value
				// "j2602" must be converted in one version
				if (protocolVersion == CheckerResources.KeywordLINJ2602ProtocolVersion)
				{
					// For J2602, character 6 of the language version is overwritten with character
					// 6 of the protocol version before comparing. A language version of fewer than
					// 7 characters is compared as it stands and does not correspond.
					if (languageVersion.Length > 6)
					{
						char[] languageChars = languageVersion.ToCharArray();
						languageChars[6] = protocolVersion[6];
						languageVersion = new string(languageChars);
					}
				}
				if (protocolVersion== CheckerResources.KeywordLINOEMvariantProtocolVersion)
				{
					// The OEM variant protocol is compared as if it were 1.3.
					protocolVersion= CheckerResources.KeywordLIN13ProtocolVersion;
				}
				// all other can be compare with simple string-operator "=="
				if (languageVersion == protocolVersion)
				{
					corresponding = true;
				}
			}
			return corresponding;
		}
		/// <summary>
		/// Converts an "ldf"-value into an "XML"-value
		/// e.g.:
		///		"2.1"; --> 2.1
		///		ver_2_1 --> 2.1
		/// </summary>
		/// <param name="version">The "ldf"-value which needs to convert.</param>
		/// <returns>The "Xml"-value.</returns>
		public static string VersionFromValue(string version)
		{
			string versionFromValue = version;
			// For example, "ver_2_1" becomes "2.1". ISO values get ':' in place of '_' instead of
			// '.'.
			if (versionFromValue.StartsWith("ver_"))
			{
				versionFromValue = versionFromValue.Replace("ver_", string.Empty);
			}
			if (versionFromValue.StartsWith("ISO"))
			{
				versionFromValue = versionFromValue.Replace('_', ':');
			}
			else
			{
				versionFromValue = versionFromValue.Replace('_', '.');
			}
			// remove trailing and beginning unusual ascii characters
			versionFromValue = versionFromValue.TrimStart('\"');
			versionFromValue = versionFromValue.TrimEnd(';');
			versionFromValue = versionFromValue.TrimEnd('\"');
			return versionFromValue;
		}
	}
}
