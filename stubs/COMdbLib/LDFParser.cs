// Stands in for the outside database library (Vector.COMdbLib): reads the LDF grammar of LIN 1.3,
// 2.0, 2.1, 2.2, SAE J2602 and ISO 17987 into the database objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Vector.COMdbLib
{
    /// <summary>
    /// Recursive descent over the tokens of an LDF text. Each definition is read on its own: one
    /// that cannot be read is reported as an error and skipped up to its ';' or closing brace.
    /// References between definitions are resolved once the whole text is read (an undefined one
    /// is a warning), then the relations that the file implies are set.
    /// </summary>
    internal sealed class LDFParser
    {
        public const uint CodeError = 200000000;
        public const uint CodeWarning = 300000000;
        public const uint CodeUndefined = 300000012;
        public const uint CodeRepeated = 300000013;

        private static readonly HashSet<string> SectionKeywords = new HashSet<string>
        {
            "Nodes", "Node_composition", "Diagnostic_addresses", "Signals", "Diagnostic_signals", "Frames",
            "Sporadic_frames", "Event_triggered_frames", "Diagnostic_frames", "Dynamic_frames",
            "Node_attributes", "Schedule_tables", "Signal_groups", "Signal_encoding_types", "Signal_representation"
        };

        /// <summary>
        /// Schedule table commands: slot type and the argument shapes allowed (i = name, n = number).
        /// </summary>
        private static readonly Dictionary<string, (LINScheduleTableSlotType Type, string[] Shapes)> Commands =
            new Dictionary<string, (LINScheduleTableSlotType, string[])>
        {
            ["AssignNAD"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_ASSIGN_NAD, new[] { "i", "nnnn" }),
            ["ConditionalChangeNAD"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_CONDITIONAL_CHANGE_NAD, new[] { "nnnnnn" }),
            ["DataDump"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_DATA_DUMP, new[] { "innnnn" }),
            ["SaveConfiguration"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_SAVE_CONFIGURATION, new[] { "i" }),
            ["AssignFrameIdRange"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_ASSIGN_FRAME_ID_RANGE, new[] { "in", "innnnn" }),
            ["FreeFormat"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_FREE_FORMAT, new[] { "nnnnnnnn" }),
            ["AssignFrameId"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_ASSIGN_FRAME_ID, new[] { "ii" }),
            ["UnassignFrameId"] = (LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_UNASSIGN_FRAME_ID, new[] { "ii" })
        };

        /// <summary>
        /// Thrown where a definition cannot be read on.
        /// </summary>
        private sealed class SyntaxError : Exception
        {
            public readonly int Line;

            public SyntaxError(int line, string description) : base(description)
            {
                Line = line;
            }
        }

        private readonly List<Token> tokens;
        private readonly List<DatabaseMessage> messages;
        private readonly List<Action> resolve = new List<Action>();
        private readonly LINBus bus = new LINBus();
        private readonly Database database = new Database();
        private readonly Dictionary<string, INode> nodes = new Dictionary<string, INode>();
        private readonly Dictionary<string, Signal> signals = new Dictionary<string, Signal>();
        private readonly Dictionary<string, Frame> frames = new Dictionary<string, Frame>();
        private readonly List<Frame> frameList = new List<Frame>();
        private readonly Dictionary<string, ScheduleTable> tables = new Dictionary<string, ScheduleTable>();
        private readonly Dictionary<string, EncodingType> encodings = new Dictionary<string, EncodingType>();
        private readonly HashSet<string> attributedNodes = new HashSet<string>();
        private readonly List<uint> dynamicIDs = new List<uint>();
        private int pos;
        private int depth;
        /// <summary>Name of the definition being read: the source of its messages.</summary>
        private string subject = string.Empty;

        public LDFParser(List<Token> tokens, List<DatabaseMessage> messages)
        {
            this.tokens = tokens;
            this.messages = messages;
        }

        /// <summary>
        /// Reads the whole text; null when it does not start as an LDF file.
        /// </summary>
        public IDatabase Read()
        {
            if (!Is("LIN_description_file"))
            {
                return null;
            }
            while (Peek.Kind != TokenKind.End)
            {
                Guard(TopLevel);
            }
            AddDiagnosticFrame("MasterReq", 0x3C);
            AddDiagnosticFrame("SlaveResp", 0x3D);
            resolve.ForEach(action => action());
            Derive();
            Rename();
            database.DBNetwork = bus;
            return database;
        }

        #region Tokens

        private Token Peek => tokens[pos];

        private Token Previous => tokens[Math.Max(pos - 1, 0)];

        private Token Next()
        {
            Token token = tokens[pos];
            if (token.Kind != TokenKind.End)
            {
                pos++;
            }
            if (token.Kind == TokenKind.Symbol && token.Text == "{")
            {
                depth++;
            }
            else if (token.Kind == TokenKind.Symbol && token.Text == "}" && depth > 0)
            {
                depth--;
            }
            return token;
        }

        private bool Is(string text) => (Peek.Kind == TokenKind.Identifier || Peek.Kind == TokenKind.Symbol) && Peek.Text == text;

        private bool AtBlockEnd => Is("}") || Peek.Kind == TokenKind.End;

        private bool Accept(string text)
        {
            bool found = Is(text);
            if (found)
            {
                Next();
            }
            return found;
        }

        private void Expect(string text)
        {
            if (!Accept(text))
            {
                throw Expected(text == ":" ? "Colon" : "'" + text + "'");
            }
        }

        private SyntaxError Expected(string what) => new SyntaxError(Peek.Line, what + " expected");

        private Token Identifier(string what)
        {
            if (Peek.Kind != TokenKind.Identifier)
            {
                throw Expected(what);
            }
            return Next();
        }

        private List<Token> Identifiers(string what)
        {
            List<Token> names = new List<Token> { Identifier(what) };
            while (Accept(","))
            {
                names.Add(Identifier(what));
            }
            return names;
        }

        private static bool TryNumber(Token token, out double value)
        {
            value = 0;
            if (token.Kind != TokenKind.Number)
            {
                return false;
            }
            if (token.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                bool ok = ulong.TryParse(token.Text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulong hex);
                value = hex;
                return ok;
            }
            return double.TryParse(token.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private double Number(string what)
        {
            if (!TryNumber(Peek, out double value))
            {
                throw Expected(what);
            }
            Next();
            return value;
        }

        private static bool IsUnsigned(Token token, uint max, out uint value)
        {
            bool ok = TryNumber(token, out double number) && number >= 0 && number <= max && number == Math.Floor(number);
            value = ok ? (uint)number : 0;
            return ok;
        }

        private uint Unsigned(string what, uint max = uint.MaxValue)
        {
            if (!IsUnsigned(Peek, max, out uint value))
            {
                throw Expected(what);
            }
            Next();
            return value;
        }

        /// <summary>
        /// `= value` where the value is a string, a number or a name.
        /// </summary>
        private string Value(string what)
        {
            Expect("=");
            if (Peek.Kind == TokenKind.Symbol || Peek.Kind == TokenKind.End)
            {
                throw Expected(what);
            }
            return Next().Text;
        }

        /// <summary>
        /// The ';' ending a definition. One missing at the end of a line is reported on that line
        /// and the definition is kept.
        /// </summary>
        private void End()
        {
            if (!Accept(";"))
            {
                if (Peek.Line == Previous.Line && !AtBlockEnd)
                {
                    throw Expected("';'");
                }
                Report(true, CodeError, Previous.Line, "';' expected", subject);
            }
        }

        #endregion

        #region Messages and names

        private void Report(bool isError, uint code, int line, string description, string source)
        {
            // LDFReader's readers split its lines at ':'
            messages.Add(new DatabaseMessage { IsError = isError, Code = code, Line = line, Description = description, Source = source.Replace(':', ' ') });
        }

        private void Warn(uint code, Token at, string description) => Report(false, code, at.Line, description, at.Text);

        /// <summary>
        /// Reads one definition; one that cannot be read is reported and skipped.
        /// </summary>
        private void Guard(Action read)
        {
            int start = pos;
            int level = depth;
            try
            {
                read();
            }
            catch (SyntaxError error)
            {
                Report(true, CodeError, error.Line, error.Message, subject);
                Resync(level);
                if (pos == start)
                {
                    Next();
                }
            }
        }

        /// <summary>
        /// Skips to the end of the definition begun at the given depth: past its ';' or its closing
        /// brace, or up to the brace closing the section around it.
        /// </summary>
        private void Resync(int level)
        {
            while (Peek.Kind != TokenKind.End && !(Is("}") && depth == level))
            {
                Token token = Next();
                if (token.Kind == TokenKind.Symbol && (token.Text == ";" || token.Text == "}") && depth == level)
                {
                    return;
                }
            }
        }

        private bool Define<T>(Dictionary<string, T> table, Token name, T item)
        {
            if (table.ContainsKey(name.Text))
            {
                Warn(CodeRepeated, name, "Repeated definition ignored");
                return false;
            }
            table.Add(name.Text, item);
            return true;
        }

        private T Find<T>(Dictionary<string, T> table, Token name, string kind) where T : class
        {
            if (table.TryGetValue(name.Text, out T item))
            {
                return item;
            }
            Warn(CodeUndefined, name, "Undefined " + kind);
            return null;
        }

        private SlaveNode FindSlave(Token name)
        {
            INode node = Find(nodes, name, "node");
            if (node is MasterNode)
            {
                Warn(CodeWarning, name, "Master node where a slave node is needed");
            }
            return node as SlaveNode;
        }

        /// <summary>
        /// An unconditional frame that an event-triggered or sporadic frame stands for.
        /// </summary>
        private UnconditionalFrame FindAssociated(Token name)
        {
            Frame frame = Find(frames, name, "frame");
            if (frame != null && (!(frame is UnconditionalFrame) || frame.IsDiagnostic))
            {
                Warn(CodeWarning, name, "No unconditional frame");
            }
            return frame is UnconditionalFrame unconditional && !frame.IsDiagnostic ? unconditional : null;
        }

        #endregion

        #region Definitions

        private void TopLevel()
        {
            subject = Peek.Text;
            Token key = Identifier("Keyword");
            switch (key.Text)
            {
                case "LIN_description_file":
                    break;
                case "LIN_protocol_version":
                    bus.ProtocolVersion = Value("Protocol version");
                    break;
                case "LIN_language_version":
                    database.LINLanguageVersion = Value("Language version");
                    break;
                case "LIN_speed":
                    Expect("=");
                    bus.BaudRate = Number("Speed");
                    Accept("kbps");
                    break;
                case "Channel_name":
                    bus.Postfix = Value("Channel name");
                    break;
                case "LDF_file_revision":
                    Value("File revision");
                    break;
                case "LIN_sig_byte_order_big_endian":
                case "LIN_sig_byte_order_little_endian":
                    bus.ByteOrder = key.Text.EndsWith("big_endian") ? ByteOrder.ByteOrderMotorola : ByteOrder.ByteOrderIntel;
                    break;
                case "Nodes":
                    Section(NodeList);
                    return;
                case "Signals":
                case "Diagnostic_signals":
                    Section(SignalDefinition);
                    return;
                case "Frames":
                    Section(FrameDefinition);
                    return;
                case "Diagnostic_frames":
                    Section(DiagnosticFrameDefinition);
                    return;
                case "Sporadic_frames":
                    Section(SporadicFrameDefinition);
                    return;
                case "Event_triggered_frames":
                    Section(EventTriggeredFrameDefinition);
                    return;
                case "Dynamic_frames":
                    Section(DynamicFrames);
                    return;
                case "Node_attributes":
                    Section(NodeAttributes);
                    return;
                case "Schedule_tables":
                    Section(ScheduleTableDefinition);
                    return;
                case "Signal_encoding_types":
                    Section(EncodingTypeDefinition);
                    return;
                case "Signal_representation":
                    Section(Representation);
                    return;
                case "Node_composition":
                case "Diagnostic_addresses":
                case "Signal_groups":
                    // read by the checker from the text only
                    Resync(depth);
                    return;
                default:
                    Warn(CodeWarning, key, "Unknown keyword ignored");
                    Resync(depth);
                    return;
            }
            End();
        }

        /// <summary>
        /// `{ definition... }`; a section keyword followed by '{' ends a section that lacks its
        /// closing brace.
        /// </summary>
        private void Section(Action definition)
        {
            string keyword = subject;
            Expect("{");
            while (!AtBlockEnd)
            {
                if (Peek.Kind == TokenKind.Identifier && SectionKeywords.Contains(Peek.Text) && tokens[pos + 1].Text == "{")
                {
                    Report(true, CodeError, Previous.Line, "'}' expected", keyword);
                    return;
                }
                subject = keyword;
                Guard(definition);
            }
            Expect("}");
        }

        /// <summary>
        /// `Master: name, time base ms, jitter ms [, n bits, n %];` or `Slaves: name, ...;`
        /// </summary>
        private void NodeList()
        {
            Token key = Identifier("Master or Slaves");
            if (key.Text != "Master" && key.Text != "Slaves")
            {
                throw new SyntaxError(key.Line, "Master or Slaves expected");
            }
            Expect(":");
            if (key.Text == "Slaves")
            {
                subject = key.Text;
                List<Token> names = Identifiers("Slave name");
                End();
                foreach (Token name in names)
                {
                    SlaveNode slave = new SlaveNode { Name = name.Text, Bus = bus };
                    if (Define(nodes, name, slave))
                    {
                        bus.Slaves.Add(slave);
                    }
                }
                return;
            }
            Token masterName = Identifier("Master name");
            subject = masterName.Text;
            MasterNode master = new MasterNode { Name = masterName.Text };
            Expect(",");
            master.Timebase = Number("Time base");
            Accept("ms");
            Expect(",");
            master.Jitter = Number("Jitter");
            Accept("ms");
            while (Accept(","))
            {
                double value = Number("Number");
                if (Accept("bits"))
                {
                    master.HeaderBits = value;
                }
                else if (Accept("%"))
                {
                    master.ResponseTolerance = value;
                }
                else
                {
                    throw Expected("'bits' or '%'");
                }
            }
            End();
            if (bus.Master != null)
            {
                Warn(CodeRepeated, masterName, "Repeated definition ignored");
            }
            else if (Define(nodes, masterName, master))
            {
                bus.Master = master;
            }
        }

        /// <summary>
        /// `name: size, init value or { bytes }[, publisher[, subscriber...]];`
        /// </summary>
        private void SignalDefinition()
        {
            Token name = Identifier("Signal name");
            subject = name.Text;
            Expect(":");
            Signal signal = new Signal { Name = name.Text, Bitcount = Unsigned("Signal size") };
            Expect(",");
            if (Accept("{"))
            {
                List<byte> bytes = new List<byte> { (byte)Unsigned("Byte value", 255) };
                while (Accept(","))
                {
                    bytes.Add((byte)Unsigned("Byte value", 255));
                }
                Expect("}");
                signal.LDFSignalSpecialValues.IsByteArray = true;
                signal.LDFSignalSpecialValues.ByteArrayInitValue = bytes.ToArray();
            }
            else
            {
                signal.LDFSignalSpecialValues.InitValue = Number("Init value");
            }
            Token publisher = Accept(",") ? Identifier("Publisher") : null;
            List<Token> subscribers = Accept(",") ? Identifiers("Subscriber") : new List<Token>();
            End();
            if (Define(signals, name, signal))
            {
                bus.SignalList.Add(signal);
                resolve.Add(() =>
                {
                    signal.Publisher = publisher == null ? null : Find(nodes, publisher, "node");
                    subscribers.ForEach(subscriber => signal.Rx.Add(Find(nodes, subscriber, "node")));
                });
            }
        }

        /// <summary>
        /// `id, ...;` in Dynamic_frames.
        /// </summary>
        private void DynamicFrames()
        {
            dynamicIDs.Add(Unsigned("Frame ID"));
            while (Accept(","))
            {
                dynamicIDs.Add(Unsigned("Frame ID"));
            }
            End();
        }

        /// <summary>
        /// `{ signal, offset; ... }` of a frame.
        /// </summary>
        private List<(Token Signal, uint Offset)> Mappings()
        {
            List<(Token, uint)> mappings = new List<(Token, uint)>();
            Expect("{");
            while (!AtBlockEnd)
            {
                Guard(() =>
                {
                    Token signal = Identifier("Signal name");
                    Expect(",");
                    mappings.Add((signal, Unsigned("Offset")));
                    End();
                });
            }
            Expect("}");
            return mappings;
        }

        private void AddFrame(Token name, Frame frame, List<(Token Signal, uint Offset)> mappings, Token publisher)
        {
            if (!Define(frames, name, frame))
            {
                return;
            }
            frameList.Add(frame);
            resolve.Add(() =>
            {
                if (publisher != null)
                {
                    ((UnconditionalFrame)frame).Publisher = Find(nodes, publisher, "node");
                }
                foreach ((Token Signal, uint Offset) mapping in mappings)
                {
                    Signal signal = Find(signals, mapping.Signal, "signal");
                    if (signal != null)
                    {
                        frame.Mapped.Add(new MappedSignal { Signal = signal, Startbit = mapping.Offset });
                    }
                }
            });
        }

        /// <summary>
        /// `name: id, publisher[, size] { signal, offset; ... }`; without a size (LIN 1.3) the ID
        /// gives it: 2 bytes up to 31, 4 up to 47, else 8.
        /// </summary>
        private void FrameDefinition()
        {
            Token name = Identifier("Frame name");
            subject = name.Text;
            Expect(":");
            UnconditionalFrame frame = new UnconditionalFrame { Name = name.Text, FrameType = LINFrameType.LINFrameTypeUnconditional };
            frame.ID = Unsigned("Frame ID");
            Expect(",");
            Token publisher = Identifier("Publisher");
            frame.Size = Accept(",") ? Unsigned("Frame size") : frame.ID < 32 ? 2u : frame.ID < 48 ? 4u : 8u;
            AddFrame(name, frame, Mappings(), publisher);
        }

        /// <summary>
        /// `name: id { signal, offset; ... }`: 8 bytes, classic checksum.
        /// </summary>
        private void DiagnosticFrameDefinition()
        {
            Token name = Identifier("Frame name");
            subject = name.Text;
            Expect(":");
            UnconditionalFrame frame = new UnconditionalFrame { Name = name.Text, ID = Unsigned("Frame ID"), Size = 8, IsDiagnostic = true, FrameType = LINFrameType.LINFrameTypeDiagnostic };
            AddFrame(name, frame, Mappings(), null);
        }

        private void AddDiagnosticFrame(string name, uint id)
        {
            if (!frames.ContainsKey(name))
            {
                UnconditionalFrame frame = new UnconditionalFrame { Name = name, ID = id, Size = 8, IsDiagnostic = true, FrameType = LINFrameType.LINFrameTypeDiagnostic };
                frames.Add(name, frame);
                frameList.Add(frame);
            }
        }

        /// <summary>
        /// `name: frame, ...;`
        /// </summary>
        private void SporadicFrameDefinition()
        {
            Token name = Identifier("Frame name");
            subject = name.Text;
            Expect(":");
            List<Token> associated = Identifiers("Frame name");
            End();
            SporadicFrame frame = new SporadicFrame { Name = name.Text, FrameType = LINFrameType.LINFrameTypeSporadic };
            if (Define(frames, name, frame))
            {
                frameList.Add(frame);
                resolve.Add(() => associated.ForEach(t => frame.Associated.Add(FindAssociated(t))));
            }
        }

        /// <summary>
        /// `name: id, frame, ...;` up to LIN 2.0, `name: collision table, id, frame, ...;` from 2.1.
        /// </summary>
        private void EventTriggeredFrameDefinition()
        {
            Token name = Identifier("Frame name");
            subject = name.Text;
            Expect(":");
            Token table = null;
            if (Peek.Kind == TokenKind.Identifier)
            {
                table = Next();
                Expect(",");
            }
            EventTriggeredFrame frame = new EventTriggeredFrame { Name = name.Text, ID = Unsigned("Frame ID"), FrameType = LINFrameType.LINFrameTypeEventTriggered };
            List<Token> associated = Accept(",") ? Identifiers("Frame name") : new List<Token>();
            End();
            if (Define(frames, name, frame))
            {
                frameList.Add(frame);
                resolve.Add(() =>
                {
                    frame.CollisionResolvingScheduleTable = table == null ? null : Find(tables, table, "schedule table");
                    associated.ForEach(t => frame.Associated.Add(FindAssociated(t)));
                });
            }
        }

        /// <summary>
        /// `node { attribute = value; ... configurable_frames { frame [= message id]; ... } }`;
        /// the attributes are set on the slave once all nodes are known.
        /// </summary>
        private void NodeAttributes()
        {
            Token name = Identifier("Node name");
            subject = name.Text;
            List<Action<SlaveNode>> attributes = new List<Action<SlaveNode>>();
            HashSet<string> keys = new HashSet<string>();
            Expect("{");
            while (!AtBlockEnd)
            {
                Guard(() => Attribute(attributes, keys));
            }
            Expect("}");
            if (!attributedNodes.Add(name.Text))
            {
                Warn(CodeRepeated, name, "Repeated definition ignored");
                return;
            }
            resolve.Add(() =>
            {
                SlaveNode slave = FindSlave(name);
                if (slave != null)
                {
                    attributes.ForEach(set => set(slave));
                }
            });
        }

        private void Attribute(List<Action<SlaveNode>> attributes, HashSet<string> keys)
        {
            Token key = Identifier("Node attribute");
            if (!keys.Add(key.Text))
            {
                Warn(CodeRepeated, key, "Repeated definition ignored");
                Resync(depth);
                return;
            }
            switch (key.Text)
            {
                case "LIN_protocol":
                    string protocol = Value("Protocol version");
                    attributes.Add(slave => slave.Protocol = protocol);
                    break;
                case "configured_NAD":
                    Expect("=");
                    uint configuredNAD = Unsigned("NAD");
                    attributes.Add(slave => slave.ConfiguredNAD = configuredNAD);
                    break;
                case "initial_NAD":
                    Expect("=");
                    uint initialNAD = Unsigned("NAD");
                    attributes.Add(slave => slave.InitialNAD = initialNAD);
                    break;
                case "product_id":
                    Expect("=");
                    uint supplier = Unsigned("Supplier ID");
                    Expect(",");
                    uint function = Unsigned("Function ID");
                    uint? variant = Accept(",") ? Unsigned("Variant") : (uint?)null;
                    attributes.Add(slave =>
                    {
                        slave.SupplierID = supplier;
                        slave.FunctionID = function;
                        slave.Variant = variant;
                    });
                    break;
                case "response_error":
                    Expect("=");
                    Token errorSignal = Identifier("Signal name");
                    attributes.Add(slave => slave.ResponseErrorSignal = Find(signals, errorSignal, "signal"));
                    break;
                case "fault_state_signals":
                    Expect("=");
                    List<Token> faultStates = Identifiers("Signal name");
                    attributes.Add(slave => faultStates.ForEach(t => slave.FaultStates.Add(Find(signals, t, "signal"))));
                    break;
                case "P2_min":
                    Expect("=");
                    double p2Min = Number("Time");
                    Accept("ms");
                    attributes.Add(slave => slave.P2Min = p2Min);
                    break;
                case "ST_min":
                case "N_As_timeout":
                case "N_Cr_timeout":
                    Expect("=");
                    Number("Time");
                    Accept("ms");
                    break;
                case "response_tolerance":
                    Expect("=");
                    double tolerance = Number("Tolerance");
                    Accept("%");
                    attributes.Add(slave => slave.ResponseTolerance = tolerance);
                    break;
                case "configurable_frames":
                    List<Token> configurable = new List<Token>();
                    Expect("{");
                    while (!AtBlockEnd)
                    {
                        Guard(() =>
                        {
                            configurable.Add(Identifier("Frame name"));
                            if (Accept("="))
                            {
                                Unsigned("Message ID");
                            }
                            End();
                        });
                    }
                    Expect("}");
                    attributes.Add(slave => configurable.ForEach(t =>
                    {
                        Frame frame = Find(frames, t, "frame");
                        if (frame != null)
                        {
                            slave.Configurable.Add(new ConfigurableFrame { LINFrame = frame });
                        }
                    }));
                    return;
                default:
                    Warn(CodeWarning, key, "Unknown node attribute ignored");
                    Resync(depth);
                    return;
            }
            End();
        }

        /// <summary>
        /// `name { entry delay n ms; ... }`; the slots are made once all frames and nodes are known.
        /// </summary>
        private void ScheduleTableDefinition()
        {
            Token name = Identifier("Schedule table name");
            subject = name.Text;
            ScheduleTable table = new ScheduleTable { Name = name.Text };
            List<Action> slots = new List<Action>();
            Expect("{");
            while (!AtBlockEnd)
            {
                Guard(() => slots.Add(SlotEntry(table)));
            }
            Expect("}");
            if (Define(tables, name, table))
            {
                bus.Tables.Add(table);
                resolve.AddRange(slots);
            }
        }

        /// <summary>
        /// `frame delay n ms;` or `command { arguments } delay n ms;`
        /// </summary>
        private Action SlotEntry(ScheduleTable table)
        {
            Token entry = Identifier("Frame or command");
            List<Token> arguments = new List<Token>();
            bool isCommand = Commands.TryGetValue(entry.Text, out (LINScheduleTableSlotType Type, string[] Shapes) command);
            if (isCommand)
            {
                Expect("{");
                while (!AtBlockEnd)
                {
                    if (Peek.Kind != TokenKind.Identifier && !IsUnsigned(Peek, uint.MaxValue, out uint _))
                    {
                        throw Expected("Argument");
                    }
                    arguments.Add(Next());
                    if (!Accept(","))
                    {
                        break;
                    }
                }
                Expect("}");
                string shape = string.Concat(arguments.Select(t => t.Kind == TokenKind.Number ? 'n' : 'i'));
                if (!command.Shapes.Contains(shape))
                {
                    throw new SyntaxError(entry.Line, "Invalid arguments of " + entry.Text);
                }
            }
            Expect("delay");
            double delay = Number("Delay");
            Accept("ms");
            End();
            return () =>
            {
                Slot slot = isCommand ? MakeCommandSlot(entry.Text, arguments) : MakeFrameSlot(entry);
                if (slot != null)
                {
                    slot.SlotDelay = delay;
                    if (isCommand)
                    {
                        slot.SlotType = command.Type;
                        slot.LINFrame = frames["MasterReq"];
                    }
                    table.SlotList.Add(slot);
                }
            };
        }

        private Slot MakeFrameSlot(Token name)
        {
            Frame frame = Find(frames, name, "frame");
            if (frame == null)
            {
                return null;
            }
            Slot slot = frame is UnconditionalFrame && !frame.IsDiagnostic ? new UnconditionalFrameSlot() : new Slot();
            slot.LINFrame = frame;
            slot.SlotType = !frame.IsDiagnostic ? LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_FRAME
                : frame.ID == 0x3D ? LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_SLAVE_RESP
                : LINScheduleTableSlotType.LIN_SCHEDULE_TABLE_SLOT_MASTER_REQ;
            return slot;
        }

        private Slot MakeCommandSlot(string command, List<Token> arguments)
        {
            uint[] values = arguments.Where(t => t.Kind == TokenKind.Number).Select(t => IsUnsigned(t, uint.MaxValue, out uint value) ? value : 0).ToArray();
            SlaveNode node = arguments.Count > 0 && arguments[0].Kind == TokenKind.Identifier ? FindSlave(arguments[0]) : null;
            switch (command)
            {
                case "AssignNAD":
                    return new AssignNADSlot { LINSlaveNode = node, Values = values.Length == 4 ? values : null };
                case "AssignFrameIdRange":
                    return new AssignFrameIdRangeSlot
                    {
                        LINSlaveNode = node,
                        FrameIndex = values[0],
                        PIDs = values.Length == 5 ? values.Skip(1).Select(pid => (ushort)pid).ToArray() : null
                    };
                case "AssignFrameId":
                    return new AssignFrameIdSlot { LINSlaveNode = node, FrameToAssign = Find(frames, arguments[1], "frame") };
                case "UnassignFrameId":
                    return new UnassignFrameIdSlot { LINSlaveNode = node, FrameToUnassign = Find(frames, arguments[1], "frame") };
                case "SaveConfiguration":
                    return new SaveConfigurationSlot { LINSlaveNode = node };
                case "DataDump":
                    return new DataDumpSlot { LINSlaveNode = node };
                case "ConditionalChangeNAD":
                    return new ConditionalChangeNADSlot();
                default:
                    return new FreeFormatSlot();
            }
        }

        /// <summary>
        /// `name { logical_value, v[, "text"]; physical_value, min, max, scale, offset[, "unit"];
        /// bcd_value; ascii_value; }`
        /// </summary>
        private void EncodingTypeDefinition()
        {
            Token name = Identifier("Encoding name");
            subject = name.Text;
            EncodingType encoding = new EncodingType { Name = name.Text };
            Expect("{");
            while (!AtBlockEnd)
            {
                Guard(() => EncodingValue(encoding));
            }
            Expect("}");
            if (Define(encodings, name, encoding))
            {
                bus.Encodings.Add(encoding);
            }
        }

        private void EncodingValue(EncodingType encoding)
        {
            Token kind = Identifier("Encoding value");
            switch (kind.Text)
            {
                case "logical_value":
                    Expect(",");
                    long value = (long)Number("Signal value");
                    encoding.Textual.Add(new EncodingRange { LowerBound = value, UpperBound = value });
                    break;
                case "physical_value":
                    Expect(",");
                    long min = (long)Number("Minimum");
                    Expect(",");
                    long max = (long)Number("Maximum");
                    Expect(",");
                    Number("Scale");
                    Expect(",");
                    Number("Offset");
                    encoding.Linear.Add(new EncodingRange { LowerBound = min, UpperBound = max });
                    break;
                case "bcd_value":
                    encoding.HasBCDEncoding = true;
                    End();
                    return;
                case "ascii_value":
                    encoding.HasASCIIEncoding = true;
                    End();
                    return;
                default:
                    Warn(CodeWarning, kind, "Unknown encoding value ignored");
                    Resync(depth);
                    return;
            }
            if (Accept(",") && Next().Kind != TokenKind.String)
            {
                throw new SyntaxError(Previous.Line, "Text expected");
            }
            End();
        }

        /// <summary>
        /// `encoding: signal, ...;`
        /// </summary>
        private void Representation()
        {
            Token name = Identifier("Encoding name");
            subject = name.Text;
            Expect(":");
            List<Token> names = Identifiers("Signal name");
            End();
            resolve.Add(() =>
            {
                EncodingType encoding = Find(encodings, name, "encoding type");
                foreach (Token t in names)
                {
                    Signal signal = Find(signals, t, "signal");
                    if (signal != null && signal.Encoding != null)
                    {
                        Warn(CodeRepeated, t, "Repeated definition ignored");
                    }
                    else if (signal != null)
                    {
                        signal.Encoding = encoding;
                    }
                }
            });
        }

        #endregion

        #region Relations

        /// <summary>
        /// Fills the frame sets and the relations the file implies: checksum models, publishers and
        /// subscribers of frames and signals, sizes of event-triggered and sporadic frames, each
        /// slave's frames, dynamic IDs and the slave that a LIN 2.0 AssignNAD addresses.
        /// </summary>
        private void Derive()
        {
            bool classic = bus.ProtocolVersion.StartsWith("1.") || bus.ProtocolVersion == "OEM variant";
            foreach (Frame frame in frameList.OrderBy(f => f.FrameType))
            {
                bus.Frames.Add(frame);
                bus.UnconditionalFrames.Add(frame as UnconditionalFrame);
                bus.EventTriggeredFrames.Add(frame as EventTriggeredFrame);
                bus.SporadicFrames.Add(frame as SporadicFrame);
                frame.IsDynamicID = dynamicIDs.Contains(frame.ID) && !frame.IsDiagnostic;
            }
            foreach (UnconditionalFrame frame in frameList.OfType<UnconditionalFrame>())
            {
                frame.CSModel = classic || frame.IsDiagnostic ? LINChecksumModel.Classic : LINChecksumModel.Enhanced;
                if (frame.IsDiagnostic && (frame.ID == 0x3C || frame.ID == 0x3D))
                {
                    (frame.ID == 0x3C ? frame.Tx : frame.Rx).Add(bus.Master);
                    bus.Slaves.Items.ForEach(slave => (frame.ID == 0x3C ? frame.Rx : frame.Tx).Add(slave));
                }
                frame.Tx.Add(frame.Publisher);
                foreach (IMappedSignal mapping in frame.Mapped)
                {
                    foreach (INode node in mapping.Signal.RxNodes)
                    {
                        frame.Rx.Add(node);
                    }
                    foreach (INode node in frame.Tx)
                    {
                        ((Signal)mapping.Signal).Tx.Add(node);
                    }
                }
            }
            foreach (Signal signal in signals.Values.Where(s => s.Tx.Count == 0))
            {
                signal.Tx.Add(signal.Publisher);
            }
            foreach (EventTriggeredFrame frame in frameList.OfType<EventTriggeredFrame>())
            {
                UnconditionalFrame first = frame.Associated[0] as UnconditionalFrame;
                frame.Size = first?.Size ?? 0;
                frame.CSModel = first?.CSModel ?? LINChecksumModel.Enhanced;
                frame.Associated.Items.ForEach(associated => ((Frame)associated).Tx.Items.ForEach(frame.Tx.Add));
            }
            foreach (SporadicFrame frame in frameList.OfType<SporadicFrame>())
            {
                frame.ID = frame.Associated[0]?.ID ?? 0;
                frame.Size = frame.Associated[0]?.Size ?? 0;
                frame.Tx.Add(bus.Master);
            }
            foreach (SlaveNode slave in bus.Slaves.Items)
            {
                frameList.Where(f => f.Tx.ContainsObject(slave)).ToList().ForEach(slave.Tx.Add);
                frameList.Where(f => f.Rx.ContainsObject(slave)).ToList().ForEach(slave.Rx.Add);
            }
            foreach (AssignNADSlot slot in bus.Tables.Items.SelectMany(t => t.Slots).OfType<AssignNADSlot>().Where(s => s.Values != null))
            {
                slot.LINSlaveNode = bus.Slaves.FirstOrDefault(s => s.ConfiguredNAD == slot.Values[3]);
            }
        }

        /// <summary>
        /// With a Channel_name, the names of slaves, signals, frames, schedule tables and encoding
        /// types end in _name.
        /// </summary>
        private void Rename()
        {
            if (bus.Postfix != null)
            {
                string postfix = "_" + bus.Postfix;
                bus.Slaves.Items.ForEach(slave => ((SlaveNode)slave).Name += postfix);
                signals.Values.ToList().ForEach(signal => signal.Name += postfix);
                frameList.ForEach(frame => frame.Name += postfix);
                tables.Values.ToList().ForEach(table => table.Name += postfix);
                encodings.Values.ToList().ForEach(encoding => encoding.Name += postfix);
            }
        }

        #endregion
    }
}
