using System.Linq;
using Vector.COMdbLib;
using Xunit;

namespace Vector.FileEditors.LINConsistencyChecker.Tests
{
    /// <summary>
    /// Reads LDF files through LDFReader and the database stand-in, as the checks see them.
    /// </summary>
    public class DatabaseTests
    {
        private static LDFReader Read(string file) => new LDFReader(Ldf.Path(file), null, "en");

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
        public void ReadsEventTriggeredAndSporadicFramesAndScheduleTables()
        {
            LDFReader ldf = Read("lin21.ldf");
            ILINEventTriggeredFrame evt = CheckerDatabase.EventTriggeredFrames(ldf).Single();
            Assert.Equal((0x3Au, LINFrameType.DAL_LF_ETF, 2u, LINChecksumModel.Enhanced), (evt.ID, evt.FrameType, evt.Size, evt.CSModel));
            Assert.Equal(new[] { "LSM_Evt", "RSM_Evt" }, evt.AssociatedFrames.Select(f => f.Name));
            Assert.Same(CheckerDatabase.ScheduleTables(ldf)[1], evt.CollisionResolvingScheduleTable);
            Assert.All(CheckerDatabase.Slaves(ldf), slave => Assert.Contains(evt, slave.TxFrameOrPDUs));

            ILINSporadicFrame sporadic = CheckerDatabase.SporadicFrames(ldf).Single();
            Assert.Equal(new[] { "CEM_Dim", "CEM_Mode" }, sporadic.AssociatedFrames.Select(f => f.Name));
            Assert.Same(CheckerDatabase.Master(ldf), sporadic.TxNodes.Single());

            ILINScheduleTableSlot[] normal = CheckerDatabase.ScheduleTables(ldf)[0].Slots.ToArray();
            Assert.Equal(new[] { true, true, true, false, false }, normal.Select(slot => slot is IUnconditionalFrameSlot));
            Assert.Equal(new[] { 10.0 }, normal.Select(slot => slot.SlotDelay).Distinct());
            Assert.Same(evt, normal[4].LINFrame);

            ILINScheduleTableSlot[] slots = CheckerDatabase.ScheduleTables(ldf)[2].Slots.ToArray();
            Assert.Equal(new[] { "MasterReq" }, slots.Take(8).Select(slot => slot.LINFrame.Name).Distinct());
            Assert.Equal(LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_ASSIGN_NAD, slots[0].SlotType);
            IAssignNADSlot assignNAD = Assert.IsAssignableFrom<IAssignNADSlot>(slots[0]);
            uint oldNAD = 0, newNAD = 0, supplier = 0, function = 0;
            assignNAD.GetOldNAD(ref oldNAD);
            assignNAD.GetNewNAD(ref newNAD);
            assignNAD.GetSupplierID(ref supplier);
            assignNAD.GetFunctionID(ref function);
            Assert.Equal(("LSM", 1u, 0x20u, 0x1Eu, 1u), (assignNAD.LINSlaveNode.Name, oldNAD, newNAD, supplier, function));
            Assert.IsAssignableFrom<IConditionalChangeNADSlot>(slots[1]);
            Assert.IsAssignableFrom<IDataDumpSlot>(slots[2]);
            Assert.Equal(new ushort[] { 0x50, 0x11, 0x20, 0xF0 }, PIDs(slots[3], "LSM", 0));
            Assert.Equal(new ushort[] { 0x92, 0x61, 0xB1, 0xBA }, PIDs(slots[4], "RSM", 1));
            Assert.Equal("RSM", Assert.IsAssignableFrom<ISaveConfigurationSlot>(slots[5]).LINSlaveNode.Name);
            Assert.Equal(20.0, Assert.IsAssignableFrom<IFreeFormatSlot>(slots[6]).SlotDelay);
            Assert.Equal(LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_MASTER_REQ, slots[7].SlotType);
            Assert.Equal((LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_SLAVE_RESP, "SlaveResp"), (slots[8].SlotType, slots[8].LINFrame.Name));
        }

        private static ushort[] PIDs(ILINScheduleTableSlot slot, string node, uint index)
        {
            IAssignFrameIdRangeSlot range = Assert.IsAssignableFrom<IAssignFrameIdRangeSlot>(slot);
            Assert.Equal((node, index), (range.LINSlaveNode.Name, range.FrameIndex));
            ushort[] pids = new ushort[4];
            range.GetFramePID1(out pids[0]);
            range.GetFramePID2(out pids[1]);
            range.GetFramePID3(out pids[2]);
            range.GetFramePID4(out pids[3]);
            return pids;
        }

        [Fact]
        public void ReadsLin20FormsOfEventTriggeredFramesAndCommands()
        {
            LDFReader ldf = Read("lin20.ldf");
            Assert.Null(CheckerDatabase.EventTriggeredFrames(ldf).Single().CollisionResolvingScheduleTable);
            Assert.Equal(new[] { "CEM_Dyn" }, CheckerDatabase.Frames(ldf).Where(f => f.IsDynamicID).Select(f => f.Name));
            ILINScheduleTableSlot[] slots = CheckerDatabase.ScheduleTables(ldf)[1].Slots.ToArray();
            IAssignNADSlot assignNAD = Assert.IsAssignableFrom<IAssignNADSlot>(slots[0]);
            uint oldNAD = 0, newNAD = 0;
            assignNAD.GetOldNAD(ref oldNAD);
            assignNAD.GetNewNAD(ref newNAD);
            Assert.Equal(("LSM", 0x20u, 0x20u), (assignNAD.LINSlaveNode.Name, oldNAD, newNAD));
            IAssignFrameIdSlot assign = Assert.IsAssignableFrom<IAssignFrameIdSlot>(slots[1]);
            IUnassignFrameIdSlot unassign = Assert.IsAssignableFrom<IUnassignFrameIdSlot>(slots[2]);
            Assert.Equal(("LSM", "LSM_Frm", "RSM", "RSM_Evt"), (assign.LINSlaveNode.Name, assign.FrameToAssign.Name, unassign.LINSlaveNode.Name, unassign.FrameToUnassign.Name));
        }

        [Fact]
        public void ReadsJ2602HeaderLengthAndResponseTolerances()
        {
            LDFReader ldf = Read("j2602.ldf");
            CheckerDatabase.Master(ldf).GetJ2602HeaderLength(out double bits);
            CheckerDatabase.Master(ldf).GetJ2602ResponseTolerance(out double masterTolerance);
            CheckerDatabase.Slaves(ldf)[0].GetJ2602ResponseTolerance(out double slaveTolerance);
            Assert.Equal((10.417, 48.0, 40.0, 38.0), (CheckerDatabase.LINBus(ldf).BaudRate, bits, masterTolerance, slaveTolerance));
            Assert.True(CheckerDatabase.IsJ2602(ldf));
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
Schedule_tables {
  T { F delay 10 ms; G delay 10 ms; }
}
";
            LDFReader ldf = Ldf.Read(text);
            Assert.Equal("Error (Code: 200000000): line 10:\n';' expected: A\r\n\r\n"
                + "Warning (Code: 300000012): line 16:\nUndefined signal: X\r\n\r\n"
                + "Warning (Code: 300000012): line 20:\nUndefined frame: G\r\n\r\n", ldf.ErrorText.ToString());
            Assert.Equal(new[] { "A", "B" }, CheckerDatabase.Signals(ldf).Select(s => s.Name));
            Assert.Equal("A", CheckerDatabase.Frames(ldf).First().MappedSignals.Single().Signal.Name);
            Assert.Equal("F", CheckerDatabase.ScheduleTables(ldf).Single().Slots.Single().LINFrame.Name);
        }
    }
}
