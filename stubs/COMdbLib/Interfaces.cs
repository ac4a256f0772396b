// Stands in for the outside database library (Vector.COMdbLib) that the LIN consistency checker
// reads LDF files through: the types and members that the checker calls, nothing more.
using System.Collections.Generic;

namespace Vector.COMdbLib
{
    public enum LINFrameType
    {
        LINFrameTypeUnconditional,
        LINFrameTypeEventTriggered,
        LINFrameTypeSporadic,
        LINFrameTypeDiagnostic,
        DAL_LF_ETF = LINFrameTypeEventTriggered
    }

    public enum LINScheduleTableSlotType
    {
        LIN_SCHEDULE_TABLE_SLOT_FRAME,
        LIN_SCHEDULE_TABLE_SLOT_MASTER_REQ,
        LIN_SCHEDULE_TABLE_SLOT_SLAVE_RESP,
        LIN_SCHEDULE_TABLE_SLOT_ASSIGN_NAD,
        LIN_SCHEDULE_TABLE_SLOT_CONDITIONAL_CHANGE_NAD,
        LIN_SCHEDULE_TABLE_SLOT_DATA_DUMP,
        LIN_SCHEDULE_TABLE_SLOT_SAVE_CONFIGURATION,
        LIN_SCHEDULE_TABLE_SLOT_ASSIGN_FRAME_ID_RANGE,
        LIN_SCHEDULE_TABLE_SLOT_FREE_FORMAT,
        LIN_SCHEDULE_TABLE_SLOT_ASSIGN_FRAME_ID,
        LIN_SCHEDULE_TABLE_SLOT_UNASSIGN_FRAME_ID
    }

    public enum ByteOrder { ByteOrderIntel, ByteOrderMotorola }

    public enum LINChecksumModel { Classic, Enhanced }

    /// <summary>A set of database objects: enumerable, counted and indexed (null past the end).</summary>
    public interface IObjectSet<T> : IEnumerable<T>
    {
        uint Count { get; }
        T this[uint index] { get; }
    }

    public interface INodeSet<T> : IObjectSet<T>
    {
        bool ContainsObject(object item);
    }

    public interface INodeSet : INodeSet<INode> { }
    public interface ILINSlaveNodeSet : INodeSet<ILINSlaveNode> { }
    public interface ISignalSet : IObjectSet<ISignal> { }
    public interface IFrameOrPDUSet : IObjectSet<IFrameOrPDU> { }
    public interface ILINFrameSet : IObjectSet<ILINFrame> { }
    public interface ILINUnconditionalFrameSet : IObjectSet<ILINUnconditionalFrame> { }
    public interface ILINEventTriggeredFrameSet : IObjectSet<ILINEventTriggeredFrame> { }
    public interface ILINSporadicFrameSet : IObjectSet<ILINSporadicFrame> { }
    public interface IMappedSignalSet : IObjectSet<IMappedSignal> { }
    public interface IConfigurableFrameSet : IObjectSet<IConfigurableFrame> { }
    public interface ILINScheduleTableSet : IObjectSet<ILINScheduleTable> { }
    public interface ILINScheduleTableSlotSet : IObjectSet<ILINScheduleTableSlot> { }
    public interface ILDFEncodingTypeSet : IObjectSet<ILDFEncodingType> { }
    public interface ILinearEncodingSet : IObjectSet<ILinearEncoding> { }
    public interface ITextualEncodingSet : IObjectSet<ITextualEncoding> { }

    public interface IDatabase
    {
        IDBNetwork DBNetwork { get; }
        string LINLanguageVersion { get; }
    }

    public interface IDBNetwork
    {
        ISignalSet Signals { get; }
    }

    public interface ILINBus : IDBNetwork
    {
        string ProtocolVersion { get; }
        double BaudRate { get; }
        ILINMasterNode LINMasterNode { get; }
        ILINSlaveNodeSet LINSlaveNodes { get; }
        ILINFrameSet LINFrames { get; }
        ILINUnconditionalFrameSet LINUnconditionalFrames { get; }
        ILINEventTriggeredFrameSet LINEventTriggeredFrames { get; }
        ILINSporadicFrameSet LINSporadicFrames { get; }
        ILINScheduleTableSet LINScheduleTables { get; }
        ILDFEncodingTypeSet LDFEncodingTypes { get; }
        void GetLINChannelPostfix(ref string postfix);
        ByteOrder GetByteOrder();
    }

    public interface ILINModellingObject
    {
        string Name { get; }
    }

    public interface INode : ILINModellingObject { }

    public interface ILINMasterNode : INode
    {
        double Timebase { get; }
        double Jitter { get; }
        void GetJ2602HeaderLength(out double bits);
        void GetJ2602ResponseTolerance(out double percent);
    }

    public interface ILINSlaveNode : INode
    {
        string ProtocolVersion { get; }
        uint ConfiguredNAD { get; }
        void GetInitialNAD(ref uint nad);
        void GetSupplierID(ref uint id);
        void GetFunctionID(ref uint id);
        void GetVariant(ref uint variant);
        void GetP2Min(ref double p2Min);
        void GetJ2602ResponseTolerance(out double percent);
        ISignal ResponseErrorSignal { get; }
        ISignalSet FaultStateSignals { get; }
        IConfigurableFrameSet ConfigurableFrames { get; }
        IFrameOrPDUSet TxFrameOrPDUs { get; }
        IFrameOrPDUSet RxFrameOrPDUs { get; }
    }

    public interface ISignal : ILINModellingObject
    {
        uint Bitcount { get; }
        INodeSet TxNodes { get; }
        INodeSet RxNodes { get; }
        LDFSignalSpecialValues LDFSignalSpecialValues { get; }
        bool HasLinearEncodings { get; }
        bool HasTextualEncodings { get; }
        ILinearEncodingAccess LinearEncodingAccess { get; }
        ITextualEncodingAccess TextualEncodingAccess { get; }
    }

    public interface ILinearEncodingAccess
    {
        ILinearEncodingSet LinearEncodings { get; }
    }

    public interface ITextualEncodingAccess
    {
        ITextualEncodingSet TextualEncodings { get; }
    }

    public interface IStructDef : ILINModellingObject { }

    public interface IFrameOrPDU : IStructDef { }

    public interface ILINFrame : IFrameOrPDU
    {
        uint ID { get; }
        uint Size { get; }
        LINFrameType FrameType { get; }
        bool IsDynamicID { get; }
        bool IsDiagnostic { get; }
        INodeSet TxNodes { get; }
        INodeSet RxNodes { get; }
        IMappedSignalSet MappedSignals { get; }
    }

    public interface ILINUnconditionalFrame : ILINFrame
    {
        LINChecksumModel CSModel { get; }
    }

    public interface ILINEventTriggeredFrame : ILINFrame
    {
        ILINFrameSet AssociatedFrames { get; }
        ILINScheduleTable CollisionResolvingScheduleTable { get; }
        LINChecksumModel CSModel { get; }
    }

    public interface ILINSporadicFrame : ILINFrame
    {
        ILINFrameSet AssociatedFrames { get; }
    }

    public interface IMappedSignal
    {
        ISignal Signal { get; }
        uint Startbit { get; }
    }

    public interface IConfigurableFrame
    {
        ILINFrame LINFrame { get; }
    }

    public interface ILINScheduleTable : ILINModellingObject
    {
        ILINScheduleTableSlotSet Slots { get; }
    }

    public interface ILINScheduleTableSlot
    {
        ILINFrame LINFrame { get; }
        LINScheduleTableSlotType SlotType { get; }
        double SlotDelay { get; }
    }

    public interface IUnconditionalFrameSlot : ILINScheduleTableSlot { }

    public interface ISlaveCommandSlot : ILINScheduleTableSlot
    {
        ILINSlaveNode LINSlaveNode { get; }
    }

    public interface IAssignNADSlot : ISlaveCommandSlot
    {
        void GetOldNAD(ref uint nad);
        void GetNewNAD(ref uint nad);
        void GetSupplierID(ref uint id);
        void GetFunctionID(ref uint id);
    }

    public interface IAssignFrameIdRangeSlot : ISlaveCommandSlot
    {
        uint FrameIndex { get; }
        void GetFramePID1(out ushort pid);
        void GetFramePID2(out ushort pid);
        void GetFramePID3(out ushort pid);
        void GetFramePID4(out ushort pid);
    }

    public interface IAssignFrameIdSlot : ISlaveCommandSlot
    {
        ILINFrame FrameToAssign { get; }
    }

    public interface IUnassignFrameIdSlot : ISlaveCommandSlot
    {
        ILINFrame FrameToUnassign { get; }
    }

    public interface ISaveConfigurationSlot : ISlaveCommandSlot { }
    public interface IConditionalChangeNADSlot : ILINScheduleTableSlot { }
    public interface IDataDumpSlot : ILINScheduleTableSlot { }
    public interface IFreeFormatSlot : ILINScheduleTableSlot { }

    public interface ILDFEncodingType : ILINModellingObject
    {
        ILinearEncodingSet LinearEncodings { get; }
        ITextualEncodingSet TextualEncodings { get; }
        bool HasASCIIEncoding { get; }
        bool HasBCDEncoding { get; }
    }

    public interface ILinearEncoding
    {
        long LowerBound { get; }
        long UpperBound { get; }
    }

    public interface ITextualEncoding
    {
        long LowerBound { get; }
        long UpperBound { get; }
    }

    /// <summary>Init value of a signal: a number or a byte array.</summary>
    public class LDFSignalSpecialValues
    {
        public bool IsByteArray { get; set; }
        public double InitValue { get; set; }
        public byte[] ByteArrayInitValue { get; set; } = new byte[0];

        public void GetByteArrayInitValueByIndex(uint index, ref byte value)
        {
            if (index < ByteArrayInitValue.Length)
                value = ByteArrayInitValue[index];
        }
    }
}
