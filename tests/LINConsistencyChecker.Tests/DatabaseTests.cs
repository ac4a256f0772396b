using System.IO;
using System.Linq;
using System.Text;
using Vector.COMdbLib;
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    /// <summary>
    /// Reads LDF files through LDFReader and the database stand-in, as the checks see them.
    /// </summary>
    public class DatabaseTests
    {
        private static LDFReader Read(string file) => new LDFReader(Path.Combine("Files", file), null, "en");

        private static string Original(string name, LDFReader ldf) => LINFormat.GetOrginalName(name, ldf);

        [Fact]
        public void ReadsBusNodesSignalsAndFrames()
        {
            LDFReader ldf = Read("lin22.ldf");
            ILINBus bus = CheckerDatabase.LINBus(ldf);
            string postfix = string.Empty;
            bus.GetLINChannelPostfix(ref postfix);
            Assert.Equal(("2.2", "2.2", 19.2, "DB"), (CheckerDatabase.ProtocolVersion(ldf), CheckerDatabase.LanguageVersion(ldf), bus.BaudRate, postfix));
            Assert.False(CheckerDatabase.IsMotorola(ldf));

            ILINMasterNode master = CheckerDatabase.Master(ldf);
            Assert.Equal(("CEM", 5.0, 0.1), (master.Name, master.Timebase, master.Jitter));

            ILINSlaveNode rsm = CheckerDatabase.Slaves(ldf)[1];
            uint initialNAD = 0, supplier = 0, function = 0, variant = 9;
            double p2Min = 0;
            rsm.GetInitialNAD(ref initialNAD);
            rsm.GetSupplierID(ref supplier);
            rsm.GetFunctionID(ref function);
            rsm.GetVariant(ref variant);
            rsm.GetP2Min(ref p2Min);
            Assert.Equal(("RSM_DB", "RSM", "2.2", 0x21u), (rsm.Name, Original(rsm.Name, ldf), rsm.ProtocolVersion, rsm.ConfiguredNAD));
            Assert.Equal((2u, 0x1Eu, 2u, 0u, 50.0), (initialNAD, supplier, function, variant, p2Min));
            Assert.Equal("RightError", Original(rsm.ResponseErrorSignal.Name, ldf));
            Assert.Equal("RightState", Original(rsm.FaultStateSignals.Single().Name, ldf));
            Assert.Equal(new[] { "CEM_Frm", "RSM_Frm" }, new[] { 0u, 1u }.Select(i => Original(rsm.ConfigurableFrames[i].LINFrame.Name, ldf)));
            Assert.Null(rsm.ConfigurableFrames[9]);

            ISignal data = CheckerDatabase.Signals(ldf).Single(s => Original(s.Name, ldf) == "RightData");
            byte secondByte = 0;
            data.LDFSignalSpecialValues.GetByteArrayInitValueByIndex(1, ref secondByte);
            Assert.Equal((16u, true, (byte)2), (data.Bitcount, data.LDFSignalSpecialValues.IsByteArray, secondByte));
            Assert.Same(rsm, data.TxNodes.Single());
            Assert.Same(master, data.RxNodes.Single());

            ISignal light = CheckerDatabase.Signals(ldf).Single(s => s.Name == "LightReq_DB");
            Assert.Equal(new[] { "LSM_DB", "RSM_DB" }, light.RxNodes.Select(n => n.Name));
            Assert.True(light.TxNodes.ContainsObject(master));
            ILinearEncoding range = light.LinearEncodingAccess.LinearEncodings.Single();
            Assert.Equal((true, true, 2L, 255L), (light.HasLinearEncodings, light.HasTextualEncodings, range.LowerBound, range.UpperBound));
            Assert.Equal(new[] { 0L, 1L }, light.TextualEncodingAccess.TextualEncodings.Select(e => e.UpperBound));
            Assert.Equal("LightEnc", Original(CheckerDatabase.EncodingTypes(ldf).Single().Name, ldf));

            ILINUnconditionalFrame frame = CheckerDatabase.UnconditionalFrames(ldf).Single(f => Original(f.Name, ldf) == "RSM_Frm");
            Assert.Equal((0x21u, 4u, LINFrameType.LINFrameTypeUnconditional, LINChecksumModel.Enhanced, false), (frame.ID, frame.Size, frame.FrameType, frame.CSModel, frame.IsDiagnostic));
            Assert.Same(rsm, frame.TxNodes[0]);
            Assert.Same(master, frame.RxNodes.Single());
            Assert.Equal(new[] { 0u, 8u, 16u }, frame.MappedSignals.Select(m => m.Startbit));
            Assert.Same(frame, LINMappings.GetFrameFromSignal(data, ldf));
            Assert.Contains(frame, rsm.TxFrameOrPDUs);
            Assert.Contains(CheckerDatabase.Frames(ldf).First(), rsm.RxFrameOrPDUs);

            ILINUnconditionalFrame masterReq = CheckerDatabase.UnconditionalFrames(ldf).Single(f => f.IsDiagnostic && f.ID == 0x3C);
            Assert.Equal(("MasterReq", 8u, LINChecksumModel.Classic), (Original(masterReq.Name, ldf), masterReq.Size, masterReq.CSModel));
        }

        [Fact]
        public void ReportsUnreadableTextAndUndefinedReferencesByLine()
        {
            string text = @"LIN_description_file;
LIN_protocol_version = ""2.1"";
LIN_language_version = ""2.1"";
LIN_speed = 19.2 kbps;
Nodes {
  Master: M, 5 ms, 0.1 ms;
  Slaves: S;
}
Signals {
  A: 8, 0, M, S
  B: 8, 0, S, M;
}
Frames {
  F: 0x10, M, 2 {
    A, 0;
    X, 8;
  }
}
";
            LDFReader ldf = new LDFReader(new MemoryStream(Encoding.UTF8.GetBytes(text)), null, "en");
            Assert.Equal("Error (Code: 200000000): line 10:\n';' expected: A\r\n\r\n"
                + "Warning (Code: 300000012): line 16:\nUndefined signal: X\r\n\r\n", ldf.ErrorText.ToString());
            Assert.Equal(new[] { "A", "B" }, CheckerDatabase.Signals(ldf).Select(s => s.Name));
            Assert.Equal("A", CheckerDatabase.Frames(ldf).First().MappedSignals.Single().Signal.Name);
        }
    }
}
