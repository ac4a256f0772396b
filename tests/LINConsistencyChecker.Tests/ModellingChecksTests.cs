using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    public class ModellingChecksTests
    {
        [Theory]
        // 201: no table in the section, table without slots, slot delay off the master's time base, slot too short for its frame
        [InlineData("lin13.ldf", "  Normal {\n    CEM_Frm delay 10 ms;\n    LSM_Frm delay 10 ms;\n    RSM_Frm delay 10 ms;\n    Evt delay 10 ms;\n  }\n  Diagnosis {\n    MasterReq delay 10 ms;\n    SlaveResp delay 10 ms;\n  }\n", "", 201u, 88)]
        [InlineData("lin21.ldf", "LSM_Evt delay 10 ms;\n    RSM_Evt delay 10 ms;", "", 201u, 102)]
        [InlineData("lin21.ldf", "CEM_Frm delay 10 ms;", "CEM_Frm delay 12 ms;", 201u, 96)]
        [InlineData("lin21.ldf", "MasterReq delay 10 ms;", "MasterReq delay 5 ms;", 201u, 114)]
        // 201: AssignFrameIdRange: PID parity P1 and P0, PID not the ID of the indexed frame, index past the list, 2.0 node
        [InlineData("lin21.ldf", "RSM, 1, 0x92,", "RSM, 1, 0x12,", 201u, 111)]
        [InlineData("lin21.ldf", "RSM, 1, 0x92,", "RSM, 1, 0xD2,", 201u, 111)]
        [InlineData("lin21.ldf", "RSM, 1, 0x92,", "RSM, 1, 0x50,", 201u, 111)]
        [InlineData("lin21.ldf", "RSM, 1, 0x92, 0x61, 0xB1, 0xBA", "RSM, 2, 0x61, 0xB1, 0xBA, 0x92", 201u, 111)]
        [InlineData("iso.ldf", "LIN_protocol = \"ISO17987:2015\";", "LIN_protocol = \"2.0\";", 201u, 94)]
        // 201: SaveConfiguration for a 2.0 node; (Un)AssignFrameId of a frame not configurable in the node
        [InlineData("iso.ldf", "LIN_protocol = \"ISO17987:2015\";", "LIN_protocol = \"2.0\";", 201u, 96)]
        [InlineData("lin20.ldf", "AssignFrameId { LSM, LSM_Frm }", "AssignFrameId { LSM, RSM_Frm }", 201u, 104)]
        [InlineData("lin20.ldf", "UnassignFrameId { RSM, RSM_Evt }", "UnassignFrameId { RSM, LSM_Evt }", 201u, 105)]
        // 201: collision resolving table: only unconditional frames, all associated frames; ETF or sporadic frame with its own frames
        [InlineData("lin22.ldf", "RSM_Evt delay 10 ms;", "RSM_Evt delay 10 ms;\n    MasterReq delay 10 ms;", 201u, 91)]
        [InlineData("lin21.ldf", "RSM_Evt delay", "RSM_Frm delay", 201u, 102)]
        [InlineData("lin21.ldf", "CEM_Frm delay", "LSM_Evt delay", 201u, 95)]
        [InlineData("lin21.ldf", "CEM_Frm delay", "CEM_Dim delay", 201u, 95)]
        // 202: response error signal of 1 bit (J2602: 3), configured and initial NAD unique, message IDs unique, slave without attributes
        [InlineData("lin21.ldf", "LeftError: 1,", "LeftError: 2,", 202u, 62)]
        [InlineData("j2602.ldf", "MotorError: 3,", "MotorError: 1,", 202u, 53)]
        [InlineData("lin21.ldf", "configured_NAD = 0x21;", "configured_NAD = 0x20;", 202u, 78)]
        [InlineData("lin21.ldf", "initial_NAD = 0x02;", "initial_NAD = 0x01;", 202u, 79)]
        [InlineData("lin20.ldf", "CEM_Dim = 0x1002;", "CEM_Dim = 0x1001;", 202u, 70)]
        [InlineData("lin21.ldf", "  RSM {", "  XSM {", 202u, 56)]
        // 203: frame ID twice, ETF size unlike its frame, sporadic frame of a slave's frame, frame without signals, frame in no table
        [InlineData("lin21.ldf", "CEM_Dim: 0x11,", "CEM_Dim: 0x10,", 203u, 26)]
        [InlineData("lin21.ldf", "RSM_Evt: 0x31, RSM, 2", "RSM_Evt: 0x31, RSM, 3", 203u, 53)]
        [InlineData("lin21.ldf", "Spo: CEM_Dim, CEM_Mode;", "Spo: CEM_Dim, LSM_Frm;", 203u, 49)]
        [InlineData("lin21.ldf", "    LightReq, 0;\n", "", 203u, 23)]
        [InlineData("lin21.ldf", "    CEM_Frm delay 10 ms;\n", "", 203u, 23)]
        // 204: encoded byte array signal in 2.0
        [InlineData("lin20.ldf", "LeftState: 8, 0,", "LeftState: 8, {0},", 204u, 14)]
        // 205: minimum above maximum; BCD with a physical range, ASCII with logical values
        [InlineData("lin21.ldf", "physical_value, 0, 200,", "physical_value, 201, 200,", 205u, 124)]
        [InlineData("iso.ldf", "bcd_value;", "bcd_value;\n    physical_value, 0, 9, 1, 0;", 205u, 107)]
        [InlineData("lin21.ldf", "logical_value, 0, \"off\";", "ascii_value;", 205u, 120)]
        // 206: signal in two representations
        [InlineData("lin21.ldf", "DimEnc: Dimming;", "DimEnc: Dimming, LeftState;", 206u, 131)]
        public void MistakeGivesFinding(string file, string oldText, string newText, uint uid, int line)
        {
            Ldf.AssertFinding(Ldf.Check(file, oldText, newText), uid, line);
        }

        [Fact]
        public void ScheduleTablesAreCheckedWithoutAMaster()
        {
            var errors = Ldf.Check("lin21.ldf", "  Master: CEM, 5 ms, 0.1 ms;", "", "RSM_Evt delay", "RSM_Frm delay");
            Ldf.AssertFinding(errors, 201u, 102);
        }
    }
}
