// Stands in for the outside database library (Vector.COMdbLib): the objects that LDFDatabaseReader
// fills from the LDF text and hands out through the interfaces.
using System.Collections;
using System.Collections.Generic;

namespace Vector.COMdbLib
{
    /// <summary>
    /// A list behind the set interfaces: no duplicates, an index past the end gives null.
    /// </summary>
    internal class ObjectSet<T> : IObjectSet<T> where T : class
    {
        public readonly List<T> Items = new List<T>();

        public uint Count => (uint)Items.Count;

        public T this[uint index] => index < Items.Count ? Items[(int)index] : null;

        public void Add(T item)
        {
            if (item != null && !Items.Contains(item))
            {
                Items.Add(item);
            }
        }

        public bool ContainsObject(object item) => Items.Contains(item as T);

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    internal sealed class NodeSet : ObjectSet<INode>, INodeSet { }
    internal sealed class SlaveNodeSet : ObjectSet<ILINSlaveNode>, ILINSlaveNodeSet { }
    internal sealed class SignalSet : ObjectSet<ISignal>, ISignalSet { }
    internal sealed class FrameOrPDUSet : ObjectSet<IFrameOrPDU>, IFrameOrPDUSet { }
    internal sealed class FrameSet : ObjectSet<ILINFrame>, ILINFrameSet { }
    internal sealed class UnconditionalFrameSet : ObjectSet<ILINUnconditionalFrame>, ILINUnconditionalFrameSet { }
    internal sealed class EventTriggeredFrameSet : ObjectSet<ILINEventTriggeredFrame>, ILINEventTriggeredFrameSet { }
    internal sealed class SporadicFrameSet : ObjectSet<ILINSporadicFrame>, ILINSporadicFrameSet { }
    internal sealed class MappedSignalSet : ObjectSet<IMappedSignal>, IMappedSignalSet { }
    internal sealed class ConfigurableFrameSet : ObjectSet<IConfigurableFrame>, IConfigurableFrameSet { }
    internal sealed class ScheduleTableSet : ObjectSet<ILINScheduleTable>, ILINScheduleTableSet { }
    internal sealed class SlotSet : ObjectSet<ILINScheduleTableSlot>, ILINScheduleTableSlotSet { }
    internal sealed class EncodingTypeSet : ObjectSet<ILDFEncodingType>, ILDFEncodingTypeSet { }
    internal sealed class LinearEncodingSet : ObjectSet<ILinearEncoding>, ILinearEncodingSet { }
    internal sealed class TextualEncodingSet : ObjectSet<ITextualEncoding>, ITextualEncodingSet { }

    internal sealed class Database : IDatabase
    {
        public IDBNetwork DBNetwork { get; set; }
        public string LINLanguageVersion { get; set; }
    }

    internal sealed class LINBus : ILINBus
    {
        public string ProtocolVersion { get; set; } = string.Empty;
        public double BaudRate { get; set; }
        /// <summary>Channel_name, null when the file gives none.</summary>
        public string Postfix;
        public ByteOrder ByteOrder = ByteOrder.ByteOrderIntel;
        public MasterNode Master;
        public readonly SlaveNodeSet Slaves = new SlaveNodeSet();
        public readonly SignalSet SignalList = new SignalSet();
        public readonly FrameSet Frames = new FrameSet();
        public readonly UnconditionalFrameSet UnconditionalFrames = new UnconditionalFrameSet();
        public readonly EventTriggeredFrameSet EventTriggeredFrames = new EventTriggeredFrameSet();
        public readonly SporadicFrameSet SporadicFrames = new SporadicFrameSet();
        public readonly ScheduleTableSet Tables = new ScheduleTableSet();
        public readonly EncodingTypeSet Encodings = new EncodingTypeSet();

        public ISignalSet Signals => SignalList;
        public ILINMasterNode LINMasterNode => Master;
        public ILINSlaveNodeSet LINSlaveNodes => Slaves;
        public ILINFrameSet LINFrames => Frames;
        public ILINUnconditionalFrameSet LINUnconditionalFrames => UnconditionalFrames;
        public ILINEventTriggeredFrameSet LINEventTriggeredFrames => EventTriggeredFrames;
        public ILINSporadicFrameSet LINSporadicFrames => SporadicFrames;
        public ILINScheduleTableSet LINScheduleTables => Tables;
        public ILDFEncodingTypeSet LDFEncodingTypes => Encodings;

        public void GetLINChannelPostfix(ref string postfix)
        {
            if (Postfix != null)
            {
                postfix = Postfix;
            }
        }

        public ByteOrder GetByteOrder() => ByteOrder;
    }

    internal sealed class MasterNode : ILINMasterNode
    {
        public string Name { get; set; }
        public double Timebase { get; set; }
        public double Jitter { get; set; }
        public double HeaderBits;
        public double ResponseTolerance;

        public void GetJ2602HeaderLength(out double bits) => bits = HeaderBits;

        public void GetJ2602ResponseTolerance(out double percent) => percent = ResponseTolerance;
    }

    /// <summary>
    /// A slave with its node attributes; the getters leave their argument untouched where the
    /// file gives no value.
    /// </summary>
    internal sealed class SlaveNode : ILINSlaveNode
    {
        public LINBus Bus;
        public string Protocol;
        public uint? InitialNAD, SupplierID, FunctionID, Variant;
        public double? P2Min;
        public double ResponseTolerance;
        public readonly SignalSet FaultStates = new SignalSet();
        public readonly ConfigurableFrameSet Configurable = new ConfigurableFrameSet();
        public readonly FrameOrPDUSet Tx = new FrameOrPDUSet();
        public readonly FrameOrPDUSet Rx = new FrameOrPDUSet();

        public string Name { get; set; }
        public string ProtocolVersion => Protocol ?? Bus.ProtocolVersion;
        public uint ConfiguredNAD { get; set; }
        public ISignal ResponseErrorSignal { get; set; }
        public ISignalSet FaultStateSignals => FaultStates;
        public IConfigurableFrameSet ConfigurableFrames => Configurable;
        public IFrameOrPDUSet TxFrameOrPDUs => Tx;
        public IFrameOrPDUSet RxFrameOrPDUs => Rx;

        public void GetInitialNAD(ref uint nad) => nad = InitialNAD ?? nad;
        public void GetSupplierID(ref uint id) => id = SupplierID ?? id;
        public void GetFunctionID(ref uint id) => id = FunctionID ?? id;
        public void GetVariant(ref uint variant) => variant = Variant ?? variant;
        public void GetP2Min(ref double p2Min) => p2Min = P2Min ?? p2Min;
        public void GetJ2602ResponseTolerance(out double percent) => percent = ResponseTolerance;
    }

    internal sealed class Signal : ISignal, ILinearEncodingAccess, ITextualEncodingAccess
    {
        /// <summary>The publisher named in Signals.</summary>
        public INode Publisher;
        public EncodingType Encoding;
        public readonly NodeSet Tx = new NodeSet();
        public readonly NodeSet Rx = new NodeSet();

        public string Name { get; set; }
        public uint Bitcount { get; set; }
        public INodeSet TxNodes => Tx;
        public INodeSet RxNodes => Rx;
        public LDFSignalSpecialValues LDFSignalSpecialValues { get; } = new LDFSignalSpecialValues();
        public ILinearEncodingSet LinearEncodings => Encoding?.Linear ?? new LinearEncodingSet();
        public ITextualEncodingSet TextualEncodings => Encoding?.Textual ?? new TextualEncodingSet();
        public bool HasLinearEncodings => LinearEncodings.Count > 0;
        public bool HasTextualEncodings => TextualEncodings.Count > 0;
        public ILinearEncodingAccess LinearEncodingAccess => this;
        public ITextualEncodingAccess TextualEncodingAccess => this;
    }

    internal sealed class MappedSignal : IMappedSignal
    {
        public ISignal Signal { get; set; }
        public uint Startbit { get; set; }
    }

    internal abstract class Frame : ILINFrame
    {
        public readonly NodeSet Tx = new NodeSet();
        public readonly NodeSet Rx = new NodeSet();
        public readonly MappedSignalSet Mapped = new MappedSignalSet();

        public string Name { get; set; }
        public uint ID { get; set; }
        public uint Size { get; set; }
        public LINFrameType FrameType { get; set; }
        public bool IsDynamicID { get; set; }
        public bool IsDiagnostic { get; set; }
        public INodeSet TxNodes => Tx;
        public INodeSet RxNodes => Rx;
        public IMappedSignalSet MappedSignals => Mapped;
    }

    internal sealed class UnconditionalFrame : Frame, ILINUnconditionalFrame
    {
        /// <summary>The publisher named in Frames.</summary>
        public INode Publisher;

        public LINChecksumModel CSModel { get; set; }
    }

    internal sealed class EventTriggeredFrame : Frame, ILINEventTriggeredFrame
    {
        public readonly FrameSet Associated = new FrameSet();

        public ILINFrameSet AssociatedFrames => Associated;
        public ILINScheduleTable CollisionResolvingScheduleTable { get; set; }
        public LINChecksumModel CSModel { get; set; }
    }

    internal sealed class SporadicFrame : Frame, ILINSporadicFrame
    {
        public readonly FrameSet Associated = new FrameSet();

        public ILINFrameSet AssociatedFrames => Associated;
    }

    internal sealed class ConfigurableFrame : IConfigurableFrame
    {
        public ILINFrame LINFrame { get; set; }
    }

    internal sealed class ScheduleTable : ILINScheduleTable
    {
        public readonly SlotSet SlotList = new SlotSet();

        public string Name { get; set; }
        public ILINScheduleTableSlotSet Slots => SlotList;
    }

    /// <summary>
    /// A slot naming a frame that is not an unconditional one (event-triggered, sporadic,
    /// MasterReq, SlaveResp); the base of all other slots.
    /// </summary>
    internal class Slot : ILINScheduleTableSlot
    {
        public ILINFrame LINFrame { get; set; }
        public LINScheduleTableSlotType SlotType { get; set; }
        public double SlotDelay { get; set; }
    }

    internal sealed class UnconditionalFrameSlot : Slot, IUnconditionalFrameSlot { }
    internal sealed class ConditionalChangeNADSlot : Slot, IConditionalChangeNADSlot { }
    internal sealed class FreeFormatSlot : Slot, IFreeFormatSlot { }

    internal class CommandSlot : Slot, ISlaveCommandSlot
    {
        public ILINSlaveNode LINSlaveNode { get; set; }
    }

    internal sealed class SaveConfigurationSlot : CommandSlot, ISaveConfigurationSlot { }
    internal sealed class DataDumpSlot : CommandSlot, IDataDumpSlot { }

    /// <summary>
    /// AssignNAD: the values of the LIN 2.0 form, or those of the node's attributes.
    /// </summary>
    internal sealed class AssignNADSlot : CommandSlot, IAssignNADSlot
    {
        /// <summary>Old NAD, supplier, function, new NAD of the 2.0 form; null for { node }.</summary>
        public uint[] Values;

        private SlaveNode Node => LINSlaveNode as SlaveNode;

        public void GetOldNAD(ref uint nad)
        {
            if (Values != null)
            {
                nad = Values[0];
            }
            else if (Node != null)
            {
                nad = Node.InitialNAD ?? Node.ConfiguredNAD;
            }
        }

        public void GetSupplierID(ref uint id) => id = Values != null ? Values[1] : Node?.SupplierID ?? id;
        public void GetFunctionID(ref uint id) => id = Values != null ? Values[2] : Node?.FunctionID ?? id;
        public void GetNewNAD(ref uint nad) => nad = Values != null ? Values[3] : Node?.ConfiguredNAD ?? nad;
    }

    /// <summary>
    /// AssignFrameIdRange: a missing PID is the protected ID of the node's configurable frame at
    /// FrameIndex + n, 255 past the end of that list.
    /// </summary>
    internal sealed class AssignFrameIdRangeSlot : CommandSlot, IAssignFrameIdRangeSlot
    {
        public ushort[] PIDs;

        public uint FrameIndex { get; set; }

        public void GetFramePID1(out ushort pid) => pid = PID(0);
        public void GetFramePID2(out ushort pid) => pid = PID(1);
        public void GetFramePID3(out ushort pid) => pid = PID(2);
        public void GetFramePID4(out ushort pid) => pid = PID(3);

        private ushort PID(uint n)
        {
            if (PIDs != null)
            {
                return PIDs[n];
            }
            ILINFrame frame = LINSlaveNode?.ConfigurableFrames[FrameIndex + n]?.LINFrame;
            return frame == null ? (ushort)255 : ProtectedID(frame.ID);
        }

        /// <summary>The ID with its parity bits P0 (bit 6) and P1 (bit 7).</summary>
        public static ushort ProtectedID(uint id)
        {
            uint Bit(int n) => (id >> n) & 1;
            uint p0 = Bit(0) ^ Bit(1) ^ Bit(2) ^ Bit(4);
            uint p1 = 1 ^ Bit(1) ^ Bit(3) ^ Bit(4) ^ Bit(5);
            return (ushort)((id & 0x3F) | (p0 << 6) | (p1 << 7));
        }
    }

    internal sealed class AssignFrameIdSlot : CommandSlot, IAssignFrameIdSlot
    {
        public ILINFrame FrameToAssign { get; set; }
    }

    internal sealed class UnassignFrameIdSlot : CommandSlot, IUnassignFrameIdSlot
    {
        public ILINFrame FrameToUnassign { get; set; }
    }

    internal sealed class EncodingType : ILDFEncodingType
    {
        public readonly LinearEncodingSet Linear = new LinearEncodingSet();
        public readonly TextualEncodingSet Textual = new TextualEncodingSet();

        public string Name { get; set; }
        public ILinearEncodingSet LinearEncodings => Linear;
        public ITextualEncodingSet TextualEncodings => Textual;
        public bool HasASCIIEncoding { get; set; }
        public bool HasBCDEncoding { get; set; }
    }

    /// <summary>A physical_value range or a logical_value (both bounds the value).</summary>
    internal sealed class EncodingRange : ILinearEncoding, ITextualEncoding
    {
        public long LowerBound { get; set; }
        public long UpperBound { get; set; }
    }
}
