using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace Vector.FileEditors.LINConsistencyChecker
{
	/// <summary>
	/// This class will write all keywords details as text which are missed in
	/// the LDF file but are mandatory. This text will insert with Insert* mehtods.
	/// </summary>
	public static class LDFWriter
	{
		#region Protocol-Version independent keywords
		
		/// <summary>
		/// Insert header keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertHeader(LDFReader ldfReader, out int line)
		{
			// InsertHeader leaves the out line at 0, so the header text is meant for the top of
			// the file. It does not call GetNextSectionLine, which is why it needs no version.
			StringBuilder text = new StringBuilder();
			// Zero here means the first line. It is never -1, so callers that treat -1 as "append
			// at the end" never do that for the header.
			line = 0;
			text.AppendLine(CheckerResources.LDFTextHeader);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert nodes keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodes(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The line is where the section after the nodes section starts, so the new text goes
			// just before it. If no later section exists in the file, the value is -1.
			line = GetNextSectionLine(CheckerResources.KeywordLDFNodes, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextNodes);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert signal keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignals2x(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// This shared signals template is used for 2.0, 2.1, 2.2 and ISO. Version 1.3 has its
			// own template in InsertSignals13, so do not route 1.3 through this method.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSignals, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextSignals20);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert frames keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertFrames(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The insert line is taken from the next section that exists in the model for this
			// version. It is not the next keyword in the XML list if that keyword's section is
			// absent from the file.
			line = GetNextSectionLine(CheckerResources.KeywordLDFFrames, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextFrames);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert diag-signals keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagSignals(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The version passed in only filters which later sections can count as the insert
			// point. The template text itself is the same for every version.
			line = GetNextSectionLine(CheckerResources.KeywordLDFDiagnosticSignals, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextDiagnosticSignals);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert dynamic frames keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDynamicFrames(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// Dynamic frames are used by the 2.0 wrapper and by no other shown wrapper. The line
			// still follows the shared GetNextSectionLine rule.
			line = GetNextSectionLine(CheckerResources.KeywordLDFDynamicFrames, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextDynamicFrames);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert sporadic frames keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSporadicFrames(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// A result of -1 means no later section belonging to this version was found in the
			// model.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSporadicFrames, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextSporadicFrames);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert event-triggered frames keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertEventTriggeredFramesV20Max(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The V20Max template is used by the 1.3 and 2.0 wrappers. Versions 2.1, 2.2 and ISO
			// use V21Min instead, even though both methods look up the same keyword.
			line = GetNextSectionLine(CheckerResources.KeywordLDFEventTriggeredFrames, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextEventTriggeredFrames_V20Max);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert event-triggered frames keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertEventTriggeredFramesV21Min(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// This method shares the keyword and line lookup with the V20Max variant. Only the
			// template text differs, and the 2.1, 2.2 and ISO wrappers call this one.
			line = GetNextSectionLine(CheckerResources.KeywordLDFEventTriggeredFrames, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextEventTriggeredFrames_V21Min);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert diag-frames keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagFrames(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The insert line points at the next section present for this version, and -1 means
			// there is none.
			line = GetNextSectionLine(CheckerResources.KeywordLDFDiagnosticFrames, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextDiagnosticFrames);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert schedule_tables keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertScheduleTables(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// Schedule tables use the same template for every version. Only the choice of next
			// section depends on the version string.
			line = GetNextSectionLine(CheckerResources.KeywordLDFScheduleTables, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextScheduleTables);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert signal_encoding_types keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalEncodingTypes(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The version string must match an entry in a keyword's ValidVersions exactly. If it
			// does not, no later section qualifies and the result is -1.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSignalEncodingTypes, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextSignalEncodingTypes);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert signal_representation keyword, in protocoll version independent.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalRepresentation(LDFReader ldfReader, string version, out int line)
		{
			StringBuilder text = new StringBuilder();
			// As with the other inserts, the text should be placed before the returned line, or at
			// the end of the file when the line is -1.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSignalRepresentations, version, ldfReader);
			text.AppendLine(CheckerResources.LDFTextSignalRepresentation);
			text.AppendLine("");
			return text.ToString();
		}
		#endregion
		#region Protocol Version 1.3
		/// <summary>
		/// Insert header keyword.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertHeader13(LDFReader ldfReader, out int line)
		{
			// The 1.3 header is the same as the version-independent header and also lands on line
			// 0.
			return InsertHeader(ldfReader, out line);
		}
		/// <summary>
		/// Insert global_definition keywords.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertGlobDef13(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The global definitions are placed before the section that follows the speed keyword.
			// Speed is the last keyword written in this block.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSpeed, CheckerResources.KeywordLIN13ProtocolVersion, ldfReader);
			text.AppendLine(CheckerResources.LDFTextLinDescFile);
			// The same version constant is written as both the protocol and the language version,
			// so the generated pair passes AreCorrespondingVersions.
			text.AppendLine(string.Format(CheckerResources.LDFTextLinProtVersion, CheckerResources.KeywordLIN13ProtocolVersion));
			text.AppendLine(string.Format(CheckerResources.LDFTextLinLanguageVersion, CheckerResources.KeywordLIN13ProtocolVersion));
			text.AppendLine(CheckerResources.LDFTextLINSpeed);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert nodes keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodes13(LDFReader ldfReader, out int line)
		{
			// Every 1.3 wrapper passes KeywordLIN13ProtocolVersion, so only sections valid for 1.3
			// can be chosen as the next section.
			return InsertNodes(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-addresses keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagAddresses13(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The diagnostic addresses section is written only for 1.3. No other version region in
			// this class inserts it.
			line = GetNextSectionLine(CheckerResources.KeywordLDFDiagnosticAddresses, CheckerResources.KeywordLIN13ProtocolVersion, ldfReader);
			text.AppendLine(CheckerResources.LDFTextDiagAddresses);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert signal keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignals13(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFSignals, CheckerResources.KeywordLIN13ProtocolVersion, ldfReader);
			// Signals13 is a separate template from the 2.x signals one and is used only here.
			text.AppendLine(CheckerResources.LDFTextSignals13);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert diag-signals keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagSignals13(LDFReader ldfReader, out int line)
		{
			return InsertDiagSignals(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert frames keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertFrames13(LDFReader ldfReader, out int line)
		{
			return InsertFrames(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert event-triggered frames keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertEventTriggeredFrames13(LDFReader ldfReader, out int line)
		{
			// Version 1.3 uses the V20Max event-triggered template, the same as 2.0.
			return InsertEventTriggeredFramesV20Max(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-frames keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagFrames13(LDFReader ldfReader, out int line)
		{
			return InsertDiagFrames(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert schedule_tables keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertScheduleTables13(LDFReader ldfReader, out int line)
		{
			return InsertScheduleTables(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_encoding_types keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalEncodingTypes13(LDFReader ldfReader, out int line)
		{
			return InsertSignalEncodingTypes(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_representation keyword, in protocoll version 1.3.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalRepresentation13(LDFReader ldfReader, out int line)
		{
			return InsertSignalRepresentation(ldfReader, CheckerResources.KeywordLIN13ProtocolVersion, out line);
		}
		#endregion
		#region Protocol Version 2.0
		/// <summary>
		/// Insert header keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertHeader20(LDFReader ldfReader, out int line)
		{
			// The 2.0 header is the same as the shared header at line 0.
			return InsertHeader(ldfReader, out line);
		}
		/// <summary>
		/// Insert global_definition keywords, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertGlobDef20(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			// This block is the same as the 1.3 global definitions apart from the version
			// constant. Neither adds a channel name.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSpeed, CheckerResources.KeywordLIN20ProtocolVersion, ldfReader);
			text.AppendLine(CheckerResources.LDFTextLinDescFile);
			text.AppendLine(string.Format(CheckerResources.LDFTextLinProtVersion, CheckerResources.KeywordLIN20ProtocolVersion));
			text.AppendLine(string.Format(CheckerResources.LDFTextLinLanguageVersion, CheckerResources.KeywordLIN20ProtocolVersion));
			text.AppendLine(CheckerResources.LDFTextLINSpeed);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert composite keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertComposite20(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFComposite, CheckerResources.KeywordLIN20ProtocolVersion, ldfReader);
			// The V20Max composite template is used only by 2.0. Versions 2.1 and 2.2 use V21Min.
			text.AppendLine(CheckerResources.LDFTextCompositeV20Max);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert nodes keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodes20(LDFReader ldfReader, out int line)
		{
			return InsertNodes(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignals20(LDFReader ldfReader, out int line)
		{
			// Version 2.0 uses the shared 2.x signals template.
			return InsertSignals2x(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-signals keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagSignals20(LDFReader ldfReader, out int line)
		{
			return InsertDiagSignals(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert dynamic frames keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDynamicFrames20(LDFReader ldfReader, out int line)
		{
			return InsertDynamicFrames(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert frames keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertFrames20(LDFReader ldfReader, out int line)
		{
			return InsertFrames(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert sporadic frames keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSporadicFrames20(LDFReader ldfReader, out int line)
		{
			return InsertSporadicFrames(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert event-triggered frames keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertEventTriggeredFrames20(LDFReader ldfReader, out int line)
		{
			// Version 2.0 uses the V20Max event-triggered template.
			return InsertEventTriggeredFramesV20Max(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-frames keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagFrames20(LDFReader ldfReader, out int line)
		{
			return InsertDiagFrames(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert node_attributes keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodeAttributes20(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFNodeAttributes, CheckerResources.KeywordLIN20ProtocolVersion, ldfReader);
			// The placeholder "<LIN_protocol_version>" in the template is replaced with the 2.0
			// version constant. Replace is exact-match, so the template must contain this token
			// literally or nothing is substituted.
			text.AppendLine(CheckerResources.LDFTextNodeAttributes20.Replace("<LIN_protocol_version>", CheckerResources.KeywordLIN20ProtocolVersion));  
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert schedule_tables keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertScheduleTables20(LDFReader ldfReader, out int line)
		{
			return InsertScheduleTables(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_encoding_types keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalEncodingTypes20(LDFReader ldfReader, out int line)
		{
			return InsertSignalEncodingTypes(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_representation keyword, in protocoll version 2.0.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalRepresentation20(LDFReader ldfReader, out int line)
		{
			return InsertSignalRepresentation(ldfReader, CheckerResources.KeywordLIN20ProtocolVersion, out line);
		}
		#endregion
		#region Protocol-Version 2.1
		/// <summary>
		/// Insert header keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertHeader21(LDFReader ldfReader, out int line)
		{
			// The 2.1 header is the same as the shared header.
			return InsertHeader(ldfReader, out line);
		}
		/// <summary>
		/// Insert global_definition keywords, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertGlobDef21(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			// From 2.1 on, a channel name line follows the speed line in the global definitions.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSpeed, CheckerResources.KeywordLIN21ProtocolVersion, ldfReader);
			text.AppendLine(CheckerResources.LDFTextLinDescFile);
			text.AppendLine(string.Format(CheckerResources.LDFTextLinProtVersion, CheckerResources.KeywordLIN21ProtocolVersion));
			text.AppendLine(string.Format(CheckerResources.LDFTextLinLanguageVersion, CheckerResources.KeywordLIN21ProtocolVersion));
			text.AppendLine(CheckerResources.LDFTextLINSpeed);
			// The channel name is not written for 1.3 or 2.0.
			text.AppendLine(CheckerResources.LDFTextChannelName);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert composite keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertComposite21(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFComposite, CheckerResources.KeywordLIN21ProtocolVersion, ldfReader);
			// The V21Min composite template is also used by InsertComposite22.
			text.AppendLine(CheckerResources.LDFTextCompositeV21Min);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert nodes keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodes21(LDFReader ldfReader, out int line)
		{
			return InsertNodes(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignals21(LDFReader ldfReader, out int line)
		{
			return InsertSignals2x(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-signals keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagSignals21(LDFReader ldfReader, out int line)
		{
			return InsertDiagSignals(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert frames keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertFrames21(LDFReader ldfReader, out int line)
		{
			return InsertFrames(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert sporadic frames keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSporadicFrames21(LDFReader ldfReader, out int line)
		{
			return InsertSporadicFrames(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert event-triggered frames keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertEventTriggeredFrames21(LDFReader ldfReader, out int line)
		{
			// From 2.1 on, the V21Min event-triggered template is used.
			return InsertEventTriggeredFramesV21Min(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-frames keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagFrames21(LDFReader ldfReader, out int line)
		{
			return InsertDiagFrames(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert node_attributes keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodeAttributes21(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFNodeAttributes, CheckerResources.KeywordLIN21ProtocolVersion, ldfReader);
			// The 2.1, 2.2 and ISO inserts share the 21Min node attributes template. Only the
			// substituted version differs.
			text.AppendLine(CheckerResources.LDFTextNodeAttributes21Min.Replace("<LIN_protocol_version>", CheckerResources.KeywordLIN21ProtocolVersion));  
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert schedule_tables keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertScheduleTables21(LDFReader ldfReader, out int line)
		{
			return InsertScheduleTables(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_encoding_types keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalEncodingTypes21(LDFReader ldfReader, out int line)
		{
			return InsertSignalEncodingTypes(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_representation keyword, in protocoll version 2.1.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalRepresentation21(LDFReader ldfReader, out int line)
		{
			return InsertSignalRepresentation(ldfReader, CheckerResources.KeywordLIN21ProtocolVersion, out line);
		}
		#endregion
		#region Protocol-Version 2.2
		/// <summary>
		/// Insert header keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertHeader22(LDFReader ldfReader, out int line)
		{
			// The 2.2 header is the same as the shared header.
			return InsertHeader(ldfReader, out line);
		}
		/// <summary>
		/// Insert global_definition keywords, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertGlobDef22(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The 2.2 global definitions are the same as 2.1 apart from the version constant.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSpeed, CheckerResources.KeywordLIN22ProtocolVersion, ldfReader);
			text.AppendLine(CheckerResources.LDFTextLinDescFile);
			text.AppendLine(string.Format(CheckerResources.LDFTextLinProtVersion, CheckerResources.KeywordLIN22ProtocolVersion));
			text.AppendLine(string.Format(CheckerResources.LDFTextLinLanguageVersion, CheckerResources.KeywordLIN22ProtocolVersion));
			text.AppendLine(CheckerResources.LDFTextLINSpeed);
			text.AppendLine(CheckerResources.LDFTextChannelName);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert composite keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertComposite22(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFComposite, CheckerResources.KeywordLIN22ProtocolVersion, ldfReader);
			// The composite template is shared with 2.1.
			text.AppendLine(CheckerResources.LDFTextCompositeV21Min);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert nodes keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodes22(LDFReader ldfReader, out int line)
		{
			return InsertNodes(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignals22(LDFReader ldfReader, out int line)
		{
			return InsertSignals2x(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-signals keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagSignals22(LDFReader ldfReader, out int line)
		{
			return InsertDiagSignals(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert frames keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertFrames22(LDFReader ldfReader, out int line)
		{
			return InsertFrames(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert sporadic frames keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSporadicFrames22(LDFReader ldfReader, out int line)
		{
			return InsertSporadicFrames(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert event-triggered frames keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertEventTriggeredFrames22(LDFReader ldfReader, out int line)
		{
			// Version 2.2 uses the V21Min event-triggered template.
			return InsertEventTriggeredFramesV21Min(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-frames keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagFrames22(LDFReader ldfReader, out int line)
		{
			return InsertDiagFrames(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert node_attributes keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodeAttributes22(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFNodeAttributes, CheckerResources.KeywordLIN22ProtocolVersion, ldfReader);
			// The 21Min template is filled with the 2.2 version constant.
			text.AppendLine(CheckerResources.LDFTextNodeAttributes21Min.Replace("<LIN_protocol_version>", CheckerResources.KeywordLIN22ProtocolVersion));
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert schedule_tables keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertScheduleTables22(LDFReader ldfReader, out int line)
		{
			return InsertScheduleTables(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_encoding_types keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalEncodingTypes22(LDFReader ldfReader, out int line)
		{
			return InsertSignalEncodingTypes(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_representation keyword, in protocoll version 2.2.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalRepresentation22(LDFReader ldfReader, out int line)
		{
			return InsertSignalRepresentation(ldfReader, CheckerResources.KeywordLIN22ProtocolVersion, out line);
		}
		#endregion
		#region Protocol-Version ISO
		/// <summary>
		/// Insert header keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertHeaderIso(LDFReader ldfReader, out int line)
		{
			// The ISO header is the same as the shared header.
			return InsertHeader(ldfReader, out line);
		}
		/// <summary>
		/// Insert global_definition keywords, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertGlobDefIso(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			// The ISO global definitions add a file revision line before the speed line and a
			// signal byte order line after the channel name.
			line = GetNextSectionLine(CheckerResources.KeywordLDFSpeed, CheckerResources.KeywordLINISOProtocolVersion, ldfReader);
			text.AppendLine(CheckerResources.LDFTextLinDescFile);
			text.AppendLine(string.Format(CheckerResources.LDFTextLinProtVersion, CheckerResources.KeywordLINISOProtocolVersion));
			text.AppendLine(string.Format(CheckerResources.LDFTextLinLanguageVersion, CheckerResources.KeywordLINISOProtocolVersion));
			// The file revision line is written only in the ISO block.
			text.AppendLine(CheckerResources.LDFTextLdfFileRevision);
			text.AppendLine(CheckerResources.LDFTextLINSpeed);
			text.AppendLine(CheckerResources.LDFTextChannelName);
			// The byte order line is also written only for ISO.
			text.AppendLine(CheckerResources.LDFTextLINSigByteOrder);
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert nodes keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodesIso(LDFReader ldfReader, out int line)
		{
			return InsertNodes(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalsIso(LDFReader ldfReader, out int line)
		{
			return InsertSignals2x(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-signals keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagSignalsIso(LDFReader ldfReader, out int line)
		{
			return InsertDiagSignals(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert frames keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertFramesIso(LDFReader ldfReader, out int line)
		{
			return InsertFrames(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert sporadic frames keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSporadicFramesIso(LDFReader ldfReader, out int line)
		{
			return InsertSporadicFrames(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert event-triggered frames keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertEventTriggeredFramesIso(LDFReader ldfReader, out int line)
		{
			// ISO uses the V21Min event-triggered template.
			return InsertEventTriggeredFramesV21Min(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert diag-frames keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertDiagFramesIso(LDFReader ldfReader, out int line)
		{
			return InsertDiagFrames(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert node_attributes keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertNodeAttributesIso(LDFReader ldfReader, out int line)
		{
			StringBuilder text = new StringBuilder();
			line = GetNextSectionLine(CheckerResources.KeywordLDFNodeAttributes, CheckerResources.KeywordLINISOProtocolVersion, ldfReader);
			// The 21Min template is filled with the ISO version constant.
			text.AppendLine(CheckerResources.LDFTextNodeAttributes21Min.Replace("<LIN_protocol_version>", CheckerResources.KeywordLINISOProtocolVersion));
			text.AppendLine("");
			return text.ToString();
		}
		/// <summary>
		/// Insert schedule_tables keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertScheduleTablesIso(LDFReader ldfReader, out int line)
		{
			return InsertScheduleTables(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_encoding_types keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalEncodingTypesIso(LDFReader ldfReader, out int line)
		{
			return InsertSignalEncodingTypes(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		/// <summary>
		/// Insert signal_representation keyword, in protocoll version ISO.
		/// </summary>
		/// <param name="ldfReader"></param>
		/// <param name="line"></param>
		/// <returns>Complete text will return.</returns>
		public static string InsertSignalRepresentationIso(LDFReader ldfReader, out int line)
		{
			return InsertSignalRepresentation(ldfReader, CheckerResources.KeywordLINISOProtocolVersion, out line);
		}
		#endregion
		/// <summary>
		/// With the name of a section and the current protocol-version, it
		/// returns the line no of the next section. If there is no next section, 
		/// it returns "-1".
		/// </summary>
		/// <param name="name">Name of the section.</param>
		/// <param name="version">Protocol-version as string.</param>
		/// <param name="ldf">LDFReader with section information.</param>
		/// <returns>The line number of the next section. If there is no next
		/// section, -1 will return.</returns>
		public static int GetNextSectionLine(string name, string version, LDFReader ldf)
		{
			// -1 stays the result when there is no reader, no keyword list, or no qualifying later
			// section in the model.
			int line = -1;
			if (ldf != null && ldf.XmlReader != null)
			{
				// The keyword list order from the XML decides what counts as the "next" section.
				// Reordering that list changes where text is inserted.
				List<XmlReader.Keyword> keywordList = ldf.XmlReader.Keywords;
				// if there are some keywords to find the next section
				if (keywordList != null)
				{
					// The flag becomes true once the named keyword has been passed. Only Section
					// keywords after that point, valid for this version and present in the model,
					// can supply the line.
					bool nextLineSection = false;
					for (int i = 0; i < keywordList.Count; i++)
					{
						if (keywordList[i].Type == XmlReader.KeywordType.Section)
						{
							if (nextLineSection)
							{
								if (keywordList[i].ValidVersions.Contains(version))
								{
									string nextname = keywordList[i].Name;
									if (!string.IsNullOrEmpty(nextname))
									{
										// A section keyword that is valid but absent from the file
										// is skipped, and the search moves on to the next one.
										Container cont = ldf.Model.FindContainer(nextname);
										if (cont != null)
										{
											line = cont.Line;
											break;
										}
									}
								}
							}
						}
						// This match is checked after the section test, so the named keyword never
						// picks itself. Scanning starts at the next entry. If the name occurs
						// several times, the flag simply stays set.
						if (keywordList[i].Name == name)
						{
							nextLineSection = true;
						}
					}
				}
			}
			return line;
		}
	}
}
