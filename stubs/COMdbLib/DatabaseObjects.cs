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

    internal sealed class ConfigurableFrame : IConfigurableFrame
    {
        public ILINFrame LINFrame { get; set; }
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
    internal sealed class Encoding : ILinearEncoding, ITextualEncoding
    {
        public long LowerBound { get; set; }
        public long UpperBound { get; set; }
    }
}
