using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    /// <summary>
    /// One small mistake in a clean file gives the finding of the basic or format check concerned.
    /// </summary>
    public class BasicAndFormatChecksTests
    {
        [Theory]
        // 10: protocol version that does not exist, language version that does not exist,
        // versions that do not correspond (also a short language version with J2602), a version
        // missing (the check cannot run)
        [InlineData(10u, 1, errorSeverity.warning, "lin21.ldf", "LIN_protocol_version = \"2.1\"", "LIN_protocol_version = \"2.5\"", "LIN_language_version = \"2.1\"", "LIN_language_version = \"2.5\"")]
        [InlineData(10u, 2, errorSeverity.warning, "lin13.ldf", "LIN_language_version = \"1.3\"", "LIN_language_version = \"1.4\"")]
        [InlineData(10u, 1, errorSeverity.warning, "lin22.ldf", "LIN_language_version = \"2.2\"", "LIN_language_version = \"2.1\"")]
        [InlineData(10u, 1, errorSeverity.warning, "j2602.ldf", "LIN_language_version = \"J2602_3_1.0\"", "LIN_language_version = \"2.1\"")]
        [InlineData(10u, -1, errorSeverity.notification, "iso.ldf", "LIN_protocol_version = \"ISO17987:2015\";", "")]
        // 20: reader error (missing ';') on its line
        [InlineData(20u, 3, errorSeverity.error, "lin21.ldf", "19.2 kbps;", "19.2 kbps")]
        // 21: reader warning 300000012 (frame maps an undefined signal) on its line
        [InlineData(21u, 33, errorSeverity.warning, "lin21.ldf", "LeftState, 0;", "Unknown, 0;")]
        // 30: slave protocol higher than the bus, slave protocol not supported
        [InlineData(30u, 58, errorSeverity.warning, "lin21.ldf", "LIN_protocol = \"2.1\"", "LIN_protocol = \"2.2\"")]
        [InlineData(30u, 49, errorSeverity.warning, "lin22.ldf", "LIN_protocol = \"2.2\"", "LIN_protocol = \"2.5\"")]
        public void BasicCheckReportsMistake(uint uid, int line, errorSeverity severity, string file, params string[] replacements)
        {
            Ldf.AssertFinding(Ldf.Check(file, replacements), uid, line, severity);
        }

        [Theory]
        // 101: top-level property, top-level section the version does not know
        [InlineData(101u, 3, "lin20.ldf", "19.2 kbps;", "19.2 kbps; Channel_name = \"X\";")]
        [InlineData(101u, 56, "lin20.ldf", "Dynamic_frames", "Diagnostic_addresses")]
        // 102: mandatory property, mandatory section missing
        [InlineData(102u, -1, "lin21.ldf", "LIN_speed = 19.2 kbps;", "")]
        [InlineData(102u, -1, "lin13.ldf", "Schedule_tables", "Signal_groups")]
        // 103: master with node attributes, slave attribute and slave section its protocol does not
        // know, message ID in configurable frames as of 2.1, none in 2.0
        [InlineData(103u, 47, "lin22.ldf", "Node_attributes {", "Node_attributes { CEM { }")]
        [InlineData(103u, 67, "lin20.ldf", "ST_min = 0 ms;", "N_As_timeout = 1000 ms;")]
        [InlineData(103u, 57, "iso.ldf", "configurable_frames", "frames")]
        [InlineData(103u, 58, "lin22.ldf", "LSM_Frm;", "LSM_Frm = 0x1;")]
        [InlineData(103u, 70, "lin20.ldf", "CEM_Dim = 0x1002;", "CEM_Dim;")]
        // 104: mandatory slave attribute, mandatory slave section missing
        [InlineData(104u, 48, "lin22.ldf", "    response_error = LeftError;", "")]
        [InlineData(104u, 57, "lin21.ldf", "configurable_frames {", "/* configurable_frames {", "Evt;\n    }", "Evt;\n    } */")]
        // 105: collision resolving table up to 2.0, none as of 2.1
        [InlineData(105u, 62, "lin13.ldf", "Evt: 0x15", "Evt: Normal, 0x15")]
        [InlineData(105u, 44, "lin22.ldf", "Evt: Collision, 0x3A", "Evt: 0x3A")]
        // 106: AssignNAD arguments as of 2.1 and in 2.0 / J2602, then each command the version
        // does not know (the second of two DataDump blocks on its own line)
        [InlineData(106u, 93, "iso.ldf", "AssignNAD { Door }", "AssignNAD { 0x30, 0x2A, 0x10, 0x30 }")]
        [InlineData(106u, 90, "j2602.ldf", "AssignNAD { 0x6E, 0x1234, 0x1, 0x60 }", "AssignNAD { Motor }")]
        [InlineData(106u, 96, "lin13.ldf", "MasterReq delay", "AssignNAD { 0x20, 0x1E, 0x1, 0x20 } delay")]
        [InlineData(106u, 91, "j2602.ldf", "AssignFrameId { Motor, Motor_Status }", "AssignFrameIdRange { Motor, 0 }")]
        [InlineData(106u, 95, "lin22.ldf", "SaveConfiguration { RSM }", "AssignFrameId { RSM, RSM_Frm }")]
        [InlineData(106u, 107, "lin20.ldf", "MasterReq delay", "ConditionalChangeNAD { 0x20, 0x01, 0x03, 0x01, 0xFF, 0x22 } delay")]
        [InlineData(106u, 108, "lin20.ldf", "MasterReq delay", "DataDump { RSM, 0x10, 0x80, 0x00, 0xFF, 0xFF } delay 10 ms;\n    DataDump { LSM, 0x10, 0x80, 0x00, 0xFF, 0xFF } delay")]
        [InlineData(106u, 96, "lin13.ldf", "MasterReq delay", "FreeFormat { 0x20, 0x06, 0xB2, 0x00, 0x1E, 0x00, 0x01, 0x00 } delay")]
        [InlineData(106u, 107, "lin20.ldf", "MasterReq delay", "SaveConfiguration { LSM } delay")]
        [InlineData(106u, 112, "lin21.ldf", "SaveConfiguration { RSM }", "UnassignFrameId { RSM, RSM_Evt }")]
        // 107: byte array initial value with another number of bytes than the size
        [InlineData(107u, 17, "lin22.ldf", "RightData: 16, {1, 2}", "RightData: 16, {1}")]
        // 108: J2602 slave with NAD 0x6E and no configurable frames
        [InlineData(108u, 49, "j2602.ldf", "0x60;", "0x6E;", "configurable_frames {", "/* configurable_frames {", "Evt = 0x3A;\n    }", "Evt = 0x3A;\n    } */")]
        public void FormatCheckReportsMistake(uint uid, int line, string file, params string[] replacements)
        {
            Ldf.AssertFinding(Ldf.Check(file, replacements), uid, line);
        }
    }
}
