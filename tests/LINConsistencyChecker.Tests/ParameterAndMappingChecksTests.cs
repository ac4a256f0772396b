using System.Linq;
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    /// <summary>
    /// Each row makes one mistake in a clean file and expects the finding of the check on the
    /// 0-based line of the part concerned.
    /// </summary>
    public class ParameterAndMappingChecksTests
    {
        [Theory]
        // 301: the speed lies outside the catalogue range
        [InlineData("lin21.ldf", 301u, 3, errorSeverity.warning, "1..20 [kbps]", "LIN_speed = 19.2 kbps;", "LIN_speed = 25 kbps;")]
        // 302: a configured NAD that is user defined, broadcast, functional or outside the general range
        [InlineData("lin21.ldf", 302u, 59, errorSeverity.notification, null, "configured_NAD = 0x20;", "configured_NAD = 0x80;")]
        [InlineData("lin21.ldf", 302u, 59, errorSeverity.warning, nameof(CheckerResources.ErrorDescParameterInvalidNodeParamBroadcast), "configured_NAD = 0x20;", "configured_NAD = 0x7F;")]
        [InlineData("lin21.ldf", 302u, 59, errorSeverity.warning, nameof(CheckerResources.ErrorDescParameterInvalidNodeParamFunctional), "configured_NAD = 0x20;", "configured_NAD = 0x7E;")]
        [InlineData("lin21.ldf", 302u, 59, errorSeverity.warning, null, "configured_NAD = 0x20;", "configured_NAD = 0x00;")]
        // 302: the initial NAD, a J2602 NAD outside the J2602 range, the product id, P2_min
        [InlineData("lin21.ldf", 302u, 60, errorSeverity.warning, null, "initial_NAD = 0x01;", "initial_NAD = 0x7F;")]
        [InlineData("j2602.ldf", 302u, 51, errorSeverity.warning, null, "configured_NAD = 0x60;", "configured_NAD = 0x20;")]
        [InlineData("lin21.ldf", 302u, 61, errorSeverity.warning, null, "product_id = 0x1E, 0x1, 0;", "product_id = 0x7FFF, 0x1, 0;")]
        [InlineData("lin21.ldf", 302u, 61, errorSeverity.warning, null, "product_id = 0x1E, 0x1, 0;", "product_id = 0x1E, 0xFFFF, 0;")]
        [InlineData("lin21.ldf", 302u, 61, errorSeverity.warning, null, "product_id = 0x1E, 0x1, 0;", "product_id = 0x1E, 0x1, 256;")]
        [InlineData("lin21.ldf", 302u, 64, errorSeverity.warning, null, "P2_min = 50 ms;", "P2_min = 2000 ms;")]
        // 302: message IDs: out of range, more than a J2602 NAD allows, out of the J2602 order,
        // other than the frame's ID (with a Channel_name on the frame names)
        [InlineData("lin20.ldf", 302u, 69, errorSeverity.warning, null, "CEM_Frm = 0x1001;", "CEM_Frm = 0x10000;")]
        [InlineData("j2602.ldf", 302u, 72, errorSeverity.warning, null, "configured_NAD = 0x61;", "configured_NAD = 0x6F;")]
        [InlineData("j2602.ldf", 302u, 73, errorSeverity.warning, null, "configured_NAD = 0x61;", "configured_NAD = 0x65;")]
        [InlineData("j2602.ldf", 302u, 59, errorSeverity.warning, null, "kbps;", "kbps; Channel_name = \"DB\";", "Motor_Status: 0x01", "Motor_Status: 0x03")]
        // 303: frame size, frame ID above LIN 2.0 (62 not allowed), up to 2.0, event-triggered frame ID
        [InlineData("lin21.ldf", 303u, 32, errorSeverity.warning, null, "LSM_Frm: 0x20, LSM, 2", "LSM_Frm: 0x20, LSM, 9")]
        [InlineData("lin21.ldf", 303u, 29, errorSeverity.warning, null, "CEM_Mode: 0x12", "CEM_Mode: 0x3E")]
        [InlineData("lin20.ldf", 303u, 26, errorSeverity.warning, null, "CEM_Dim: 0x11", "CEM_Dim: 0x3F")]
        [InlineData("lin21.ldf", 303u, 53, errorSeverity.warning, null, "Collision, 0x3A", "Collision, 0x3E")]
        // 304: byte array size, scalar size, scalar init value, init value outside a linear or a textual encoding
        [InlineData("lin22.ldf", 304u, 17, errorSeverity.warning, null, "RightData: 16,", "RightData: 12,")]
        [InlineData("lin21.ldf", 304u, 12, errorSeverity.warning, null, "Dimming: 8, 0", "Dimming: 17, 0")]
        [InlineData("lin21.ldf", 304u, 15, errorSeverity.warning, null, "LeftError: 1, 0", "LeftError: 1, 2")]
        [InlineData("lin21.ldf", 304u, 12, errorSeverity.warning, null, "Dimming: 8, 0", "Dimming: 8, 250")]
        [InlineData("lin21.ldf", 304u, 14, errorSeverity.warning, null, "LeftState: 8, 0", "LeftState: 8, 5")]
        // 305: LIN 2.0 AssignNAD old NAD, new NAD (126 allowed only for the old one), supplier, function;
        // FreeFormat byte out of range (in the second of two blocks) and not readable
        [InlineData("lin20.ldf", 305u, 103, errorSeverity.warning, null, "AssignNAD { 0x20,", "AssignNAD { 0x80,")]
        [InlineData("lin20.ldf", 305u, 103, errorSeverity.warning, null, "0x1, 0x20 }", "0x1, 0x7E }")]
        [InlineData("lin20.ldf", 305u, 103, errorSeverity.warning, null, "{ 0x20, 0x1E,", "{ 0x20, 0x8000,")]
        [InlineData("lin20.ldf", 305u, 103, errorSeverity.warning, null, "0x1E, 0x1, 0x20 }", "0x1E, 0x10000, 0x20 }")]
        [InlineData("lin21.ldf", 305u, 114, errorSeverity.warning, null, "MasterReq delay", "FreeFormat { 0x21, 0x06, 0xB6, 0x1FF, 0xFF, 0xFF, 0xFF, 0xFF } delay 20 ms;\n    MasterReq delay")]
        [InlineData("lin21.ldf", 305u, 113, errorSeverity.warning, null, "FreeFormat { 0x21, 0x06", "FreeFormat { 0x21, 0X06")]
        // 306: linear encoding minimum and maximum, logical value
        [InlineData("lin21.ldf", 306u, 124, errorSeverity.warning, null, "physical_value, 0, 200", "physical_value, -1, 200")]
        [InlineData("lin21.ldf", 306u, 124, errorSeverity.warning, null, "physical_value, 0, 200", "physical_value, 0, 70000")]
        [InlineData("lin21.ldf", 306u, 120, errorSeverity.warning, null, "logical_value, 1,", "logical_value, 70000,")]
        public void ParameterCheckFindsMistake(string file, uint uid, int line, errorSeverity severity, string text, params string[] replacements)
        {
            var errors = Ldf.Check(file, replacements);
            Ldf.AssertFinding(errors, uid, line, severity);
            // text, where given, is what the finding shows: its constraint (the allowed ranges with
            // their unit) or its description (named by its resource)
            text = CheckerResources.ResourceManager.GetString(text ?? string.Empty) ?? text;
            Assert.True(text == null || errors.Any(e => e.SourceCheckUid == uid && e.Line == line && (e.Constraint == text || e.Description == text)), text);
        }

        [Theory]
        // 401: a signal that no frame carries
        [InlineData("lin22.ldf", 401u, 18, errorSeverity.warning, "LeftEvent, 8;", "")]
        // 402: a response error signal of another node; one that no frame carries (a diagnostic signal)
        [InlineData("lin21.ldf", 402u, 62, errorSeverity.warning, "response_error = LeftError;", "response_error = RightError;")]
        [InlineData("lin21.ldf", 402u, 62, errorSeverity.warning, "\n\nFrames {", "\nDiagnostic_signals { DiagErr: 1, 0, LSM; }\nFrames {", "response_error = LeftError;", "response_error = DiagErr;")]
        // 403: a configurable frame the node does not use; a frame of the node left out (on the
        // section line)
        [InlineData("lin22.ldf", 403u, 57, errorSeverity.warning, "CEM_Frm;", "RSM_Frm;")]
        [InlineData("lin21.ldf", 403u, 68, errorSeverity.warning, "CEM_Frm;\n      CEM_Dim;", "CEM_Dim;")]
        // 404: a fault state signal of another node; the response error signal as fault state signal
        [InlineData("lin21.ldf", 404u, 63, errorSeverity.warning, "fault_state_signals = LeftState;", "fault_state_signals = RightState;")]
        [InlineData("lin21.ldf", 404u, 63, errorSeverity.warning, "fault_state_signals = LeftState;", "fault_state_signals = LeftError;")]
        // 405: a publisher other than the frame's, the publisher as subscriber, no subscriber
        [InlineData("lin22.ldf", 405u, 13, errorSeverity.warning, "LeftState: 8, 0, LSM,", "LeftState: 8, 0, RSM,")]
        [InlineData("lin21.ldf", 405u, 11, errorSeverity.warning, "LightReq: 8, 0, CEM, LSM,", "LightReq: 8, 0, CEM, CEM,")]
        [InlineData("lin21.ldf", 405u, 12, errorSeverity.warning, "Dimming: 8, 0, CEM, LSM;", "Dimming: 8, 0, CEM;")]
        // 405: a byte array published or subscribed by a LIN 1.3 slave, a byte array in a LIN 1.3 file
        // (also one whose publisher is no node of the model)
        [InlineData("lin22.ldf", 405u, 17, errorSeverity.warning, "\"2.2\";\n    configured_NAD = 0x21;", "\"1.3\";\n    configured_NAD = 0x21;")]
        [InlineData("lin22.ldf", 405u, 17, errorSeverity.warning, "\"2.2\";\n    configured_NAD = 0x20;", "\"1.3\";\n    configured_NAD = 0x20;", "{1, 2}, RSM, CEM;", "{1, 2}, RSM, LSM;")]
        [InlineData("lin13.ldf", 405u, 12, errorSeverity.warning, "Dimming: 8, 0,", "Dimming: 8, {0},")]
        [InlineData("lin13.ldf", 405u, 12, errorSeverity.warning, "Dimming: 8, 0, CEM,", "Dimming: 8, {0}, XYZ,", "CEM_Frm: 0x10, CEM,", "CEM_Frm: 0x10, XYZ,")]
        // 406: a signal in the first byte of an associated frame; two associated frames of one publisher
        [InlineData("lin21.ldf", 406u, 53, errorSeverity.warning, "LeftEvent, 8;", "LeftEvent, 0;")]
        [InlineData("lin21.ldf", 406u, 53, errorSeverity.warning, "RSM_Evt: 0x31, RSM,", "RSM_Evt: 0x31, LSM,")]
        // 406: a dynamic frame published or subscribed by a LIN 1.3 slave
        [InlineData("lin20.ldf", 406u, 32, errorSeverity.warning, "0x12;\n}", "0x20;\n}", "\"2.0\";\n    configured_NAD = 0x20;", "\"1.3\";\n    configured_NAD = 0x20;")]
        [InlineData("lin20.ldf", 406u, 29, errorSeverity.warning, "\"2.0\";\n    configured_NAD = 0x21;", "\"1.3\";\n    configured_NAD = 0x21;")]
        // 406: in LIN 2.0 a scalar over three bytes, a byte array over nine bytes
        [InlineData("lin20.ldf", 406u, 29, errorSeverity.warning, "DynData: 8,", "DynData: 16,", "CEM, 1 {\n    DynData, 0;", "CEM, 4 {\n    DynData, 4;")]
        [InlineData("lin20.ldf", 406u, 29, errorSeverity.warning, "DynData: 8, 0", "DynData: 72, {0, 0, 0, 0, 0, 0, 0, 0, 0}", "CEM_Dyn: 0x12, CEM, 1", "CEM_Dyn: 0x12, CEM, 9")]
        // 406: a signal outside its frame, two signals on one bit, an unused byte
        [InlineData("lin21.ldf", 406u, 23, errorSeverity.warning, "LightReq, 0;", "LightReq, 4;")]
        [InlineData("lin21.ldf", 406u, 32, errorSeverity.warning, "LeftError, 8;", "LeftError, 7;")]
        [InlineData("lin21.ldf", 406u, 32, errorSeverity.notification, "LSM_Frm: 0x20, LSM, 2", "LSM_Frm: 0x20, LSM, 3")]
        public void MappingCheckFindsMistake(string file, uint uid, int line, errorSeverity severity, params string[] replacements)
        {
            Ldf.AssertFinding(Ldf.Check(file, replacements), uid, line, severity);
        }
    }
}
