/*
 * Runs the LIN mapping consistency checks over a parsed LDF: unmapped signals, response error and
 * fault state signals, configurable frames, signal publishers and subscribers, and frame bit
 * layouts. Each nested check class passes its numeric id to LINMappingCheckBase, lists
 * prerequisite check ids in predefinedRequirements, and implements Run. Run walks objects from
 * CheckerDatabase, converts each object's name with LINFormat.GetOrginalName, and looks that name
 * up in the ldf.Model container tree to get a source line. A problem is passed to SubmitError only
 * when the matching container, and where needed its property, is found and valid. Run returns
 * false whenever it reports something.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICOMdbLib = Vector.COMdbLib;

namespace Vector.FileEditors.LINConsistencyChecker
{
    /// <summary>
    /// Abstract base for the mapping checks: it fixes the check type to checkType.mapping, so each
    /// subclass supplies only its id. The concrete checks are private nested classes and cannot be
    /// named outside LINMappingCheckBase.
    /// </summary>
    abstract class LINMappingCheckBase : LINCheckBase
    {
        protected LINMappingCheckBase(uint id)
            : base(id, checkType.mapping)
        {

        }

        /// <summary>
        /// Warns about each signal that LINMappings.GetFrameFromSignal cannot place in any frame.
        /// </summary>
        private class MC0401SignalNotMapped : LINMappingCheckBase
        {
            public MC0401SignalNotMapped()
                : base(401)
            {
                predefinedRequirements = new uint[] { 30 };
            }

            internal override bool Run(LDFReader ldf)
            {
                bool success = true;

                // Without a parsed model nothing can be located, so the whole check is handed to
                // CheckFailed and its result becomes the return value. A null signal list instead
                // ends the check with true.
                if (ldf != null && ldf.Model != null)
                {
                    var signals = CheckerDatabase.Signals(ldf);
                    if (signals != null)
                    {
                        foreach (var signal in signals)
                        {
                            var frame = LINMappings.GetFrameFromSignal(signal, ldf);
                            // A null frame means the signal is mapped to no frame. The warning
                            // goes on the signal's own entry in the Signals section; if the
                            // section or that entry is missing or invalid, the signal is skipped
                            // without any report.
                            if (frame == null)
                            {
                                // The converted name is used both as the key for the container
                                // lookup and in the message's source text.
                                string orginalSignalName = LINFormat.GetOrginalName(signal.Name, ldf);

                                var signalContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignals);
                                if (signalContainer != null && signalContainer.IsValid())
                                {
                                    var orginalSignalContainer = signalContainer.FindContainer(orginalSignalName);
                                    if (orginalSignalContainer != null && orginalSignalContainer.IsValid())
                                    {
                                        SubmitError(orginalSignalContainer.Line, CheckerResources.ErrorDescMappingSignalNotMapped, string.Format(CheckerResources.ErrorDescSource_3, CheckerResources.KeywordLDFSignals, orginalSignalName), string.Empty, errorSeverity.warning);
                                        success = false;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    success = CheckFailed();
                }
                return success;
            }
        }

        /// <summary>
        /// Checks each slave's response error signal: it must be mapped to a frame and must be sent
        /// by that slave itself.
        /// </summary>
        private class MC0402ResponseErrorSignalInvalid : LINMappingCheckBase
        {
            public MC0402ResponseErrorSignalInvalid()
                : base(402)
            {
                // Lists 401, the signal-not-mapped check above, among its prerequisites together
                // with 103.
                predefinedRequirements = new uint[] { 103, 401 };
            }

            internal override bool Run(LDFReader ldf)
            {
                bool success = true;

                if (ldf != null && ldf.Model != null)
                {
                    var slaves = CheckerDatabase.Slaves(ldf);

                    // The Node_attributes section is looked up once; its validity is tested inside
                    // the loop, so a missing section just skips every slave.
                    var configContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
                    if (slaves != null)
                    {
                        foreach (var slave in slaves)
                        {
                            if (configContainer != null && configContainer.IsValid())
                            {
                                var orgSlaveContainer = configContainer.FindContainer(LINFormat.GetOrginalName(slave.Name, ldf));
                                if (orgSlaveContainer != null && orgSlaveContainer.IsValid())
                                {
                                    var respErrEntry = orgSlaveContainer.FindProperty(CheckerResources.KeywordLDFResponseErrorSignal);
                                    if (respErrEntry != null && respErrEntry.IsValid())
                                    {
                                        int line = respErrEntry.Line;
                                        // A slave without a response error signal, or whose signal
                                        // has a null TxNodes, is not checked. The two tests are
                                        // exclusive: an unmapped signal gets only the not-mapped
                                        // warning, and the publisher test runs only for mapped
                                        // signals. Both warnings point at the response error
                                        // property's line, not at the slave's block.
                                        if (slave.ResponseErrorSignal != null && slave.ResponseErrorSignal.TxNodes != null)
                                        {
                                            if (LINMappings.GetFrameFromSignal(slave.ResponseErrorSignal, ldf) == null)
                                            {
                                                SubmitError(line, CheckerResources.ErrorDescMappingRespnseErrorSignalNotMappedOnFrame, string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slave.Name, ldf), CheckerResources.KeywordLDFResponseErrorSignal), string.Empty, errorSeverity.warning);
                                                success = false;
                                            }
                                            else if (!slave.ResponseErrorSignal.TxNodes.ContainsObject(slave))
                                            {
                                                SubmitError(line, CheckerResources.ErrorDescMappingResponseErrorSignal, string.Format(CheckerResources.ErrorDescSource_2, LINFormat.GetOrginalName(slave.Name, ldf), CheckerResources.KeywordLDFResponseErrorSignal), string.Empty, errorSeverity.warning);
                                                success = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    success = CheckFailed();
                }
                return success;
            }
        }

        /// <summary>
        /// Compares the frames a slave sends or receives with the configurable frames declared for
        /// it, in both directions.
        /// </summary>
        private class MC0403ConfigurableFramesInvalid : LINMappingCheckBase
        {
            public MC0403ConfigurableFramesInvalid()
                : base(403)
            {
                predefinedRequirements = new uint[] { 103 };
            }

            internal override bool Run(LDFReader ldf)
            {
                bool success = true;

                if (ldf != null && ldf.Model != null)
                {
                    var slaves = CheckerDatabase.Slaves(ldf);

                    var configContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
                    if (slaves != null)
                    {
                        foreach (var slave in slaves)
                        {
                            if (configContainer != null && configContainer.IsValid())
                            {
                                var orgSlave = configContainer.FindContainer(LINFormat.GetOrginalName(slave.Name, ldf));
                                if (orgSlave != null && orgSlave.IsValid())
                                {
                                    // The configurable frames entry is looked up as a container so
                                    // its Props can be scanned per frame below, whereas the
                                    // response error and fault state entries in the other checks
                                    // are single properties.
                                    var cfgFramesEntry = orgSlave.FindContainer(CheckerResources.KeywordLDFConfigurableFrames);
                                    if (cfgFramesEntry != null && cfgFramesEntry.IsValid())
                                    {
                                        int line = cfgFramesEntry.Line;
                                        // If the slave declares no configurable frames, both
                                        // directions are skipped, even when it sends or receives
                                        // frames.
                                        if (slave.ConfigurableFrames != null)
                                        {
                                            // frames collects the slave's non-diagnostic LIN
                                            // frames, transmitted ones first and then received
                                            // ones, each at most once; items that are not
                                            // ILINFrame are dropped by the as cast. A frame the
                                            // slave both sends and receives is added once.
                                            var frames = new List<ICOMdbLib.ILINFrame>();
                                            foreach (ICOMdbLib.IFrameOrPDU slaveTXPDU in slave.TxFrameOrPDUs)
                                            {
                                                var slaveTXFrame = slaveTXPDU as ICOMdbLib.ILINFrame;
                                                if (slaveTXFrame != null && slaveTXFrame.IsDiagnostic == false)
                                                {
                                                    if (!frames.Contains(slaveTXFrame))
                                                    {
                                                        frames.Add(slaveTXFrame);
                                                    }
                                                }
                                            }
                                            foreach (ICOMdbLib.IFrameOrPDU slaveRXPDU in slave.RxFrameOrPDUs)
                                            {
                                                var slaveRXFrame = slaveRXPDU as ICOMdbLib.ILINFrame;
                                                if (slaveRXFrame != null && slaveRXFrame.IsDiagnostic == false)
                                                {
                                                    if (!frames.Contains(slaveRXFrame))
                                                    {
                                                        frames.Add(slaveRXFrame);
                                                    }
                                                }
                                            }
                                            var allFrames = CheckerDatabase.Frames(ldf).ToArray();

                                            // Forward check: a declared configurable frame is
                                            // reported when the slave neither sends nor receives
                                            // it. Diagnostic frames are exempt, so declaring one
                                            // never triggers this warning.
                                            foreach (ICOMdbLib.IConfigurableFrame cfgFrame in slave.ConfigurableFrames)
                                            {
                                                // The error line moves to the property that names
                                                // this configurable frame. If several properties
                                                // match, the last one wins. The value carries over
                                                // to later frames, or is the section line if
                                                // nothing matched.
                                                foreach (var prop in cfgFramesEntry.Props)
                                                {
                                                    if (prop.Name == LINFormat.GetOrginalName(cfgFrame.LINFrame.Name, ldf))
                                                    {
                                                        line = prop.Line;
                                                    }
                                                }
                                                // Example: frames holds A and B; a declared
                                                // non-diagnostic C is reported at the line of the
                                                // property naming C, while a declared diagnostic D
                                                // is ignored.
                                                if (!frames.Contains(cfgFrame.LINFrame) && cfgFrame.LINFrame.IsDiagnostic == false)
                                                {
                                                    SubmitError(line, CheckerResources.ErrorDescMappingInvalidConfiguredFrame, string.Format(CheckerResources.ErrorDescSource_3, CheckerResources.KeywordLDFConfigurableFrames, LINFormat.GetOrginalName(cfgFrame.LINFrame.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }
                                            }
                                            // This is the reverse check: every non-diagnostic
                                            // frame the node sends or receives must appear among
                                            // its configurable frames. A missing frame is
                                            // reported on the section line.
                                            foreach (ICOMdbLib.ILINFrame frame in frames)
                                            {
                                                bool found = false;
                                                foreach (ICOMdbLib.IConfigurableFrame cfgFrame in slave.ConfigurableFrames)
                                                {
                                                    if (frame == cfgFrame.LINFrame)
                                                    {
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                                // Example: the slave publishes A and B but only A is
                                                // declared, so B is reported once.
                                                if (!found)
                                                {
                                                    SubmitError(cfgFramesEntry.Line, CheckerResources.ErrorDescMappingMissingConfiguredFrame, string.Format(CheckerResources.ErrorDescSource_3, CheckerResources.KeywordLDFConfigurableFrames, LINFormat.GetOrginalName(frame.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    success = CheckFailed();
                }
                return success;
            }
        }

        /// <summary>
        /// Checks each slave's fault state signals: each must be published by that slave and must
        /// not be its response error signal.
        /// </summary>
        private class MC0404FaultStateErrorSignalsInvalid : LINMappingCheckBase
        {
            public MC0404FaultStateErrorSignalsInvalid()
                : base(404)
            {
                predefinedRequirements = new uint[] { 103 };
            }

            internal override bool Run(LDFReader ldf)
            {
                bool success = true;

                if (ldf != null && ldf.Model != null)
                {
                    var slaves = CheckerDatabase.Slaves(ldf);

                    var configContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFNodeAttributes);
                    if (slaves != null)
                    {
                        foreach (var slave in slaves)
                        {
                            if (configContainer != null && configContainer.IsValid())
                            {
                                var orgSlaveContainer = configContainer.FindContainer(LINFormat.GetOrginalName(slave.Name, ldf));
                                if (orgSlaveContainer != null && orgSlaveContainer.IsValid())
                                {
                                    var faultSignalEntry = orgSlaveContainer.FindProperty(CheckerResources.KeywordLDFFaultStateSignals);
                                    if (faultSignalEntry != null && faultSignalEntry.IsValid())
                                    {
                                        int line = faultSignalEntry.Line;
                                        if (slave.FaultStateSignals != null)
                                        {
                                            // The two tests are independent, so one signal can
                                            // produce both warnings, both on the fault state
                                            // property's line. Example: slave S lists F, F is sent
                                            // only by another node and is also S's response error
                                            // signal, giving two warnings.
                                            foreach (ICOMdbLib.ISignal faultSignal in slave.FaultStateSignals)
                                            {
                                                if (!faultSignal.TxNodes.ContainsObject(slave))
                                                {
                                                    SubmitError(line, CheckerResources.ErrorDescrMappingInvalidFaultStateSignal, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(slave.Name, ldf), LINFormat.GetOrginalName(faultSignal.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }
                                                // The operands are interface types, so == compares
                                                // references and only the same signal object
                                                // matches.
                                                if (faultSignal == slave.ResponseErrorSignal)
                                                {
                                                    SubmitError(line, CheckerResources.ErrorDescrMappingResponseErrorSignalIsFaultStateSignal, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(slave.Name, ldf), LINFormat.GetOrginalName(faultSignal.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    success = CheckFailed();
                }
                return success;
            }
        }

        /// <summary>
        /// Checks each mapped signal against its Signals section entry: the published-by value, its
        /// subscribers, and byte array signals on nodes with a 1.x protocol.
        /// </summary>
        private class MC0405SignalInvalid : LINMappingCheckBase
        {
            public MC0405SignalInvalid()
                : base(405)
            {
                predefinedRequirements = new uint[] { 102 };
            }

            internal override bool Run(LDFReader ldf)
            {
                bool success = true;

                // Only a non-null LIN bus enables the check; without one Run returns true and
                // reports nothing. A null signal list or a missing or invalid Signals section also
                // ends it with true.
                var bus = CheckerDatabase.LINBus(ldf);
                if (bus != null)
                {
                    var signals = CheckerDatabase.Signals(ldf);
                    var signalContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFSignals);
                    if (signals != null && signalContainer != null && signalContainer.IsValid())
                    {
                        foreach (var signal in signals)
                        {
                            var signalEntry = signalContainer.FindContainer(LINFormat.GetOrginalName(signal.Name, ldf));
                            if (signalEntry != null && signalEntry.IsValid())
                            {
                                // publishedByEntry may be null; each test that reads it checks for
                                // that, and the subscriber 1.x test below runs even when it is
                                // absent.
                                var publishedByEntry = signalEntry.FindProperty(CheckerResources.KeywordLINPublishedBy);

                                var frame = LINMappings.GetFrameFromSignal(signal, ldf);
                                // Only signals mapped to a frame are examined; unmapped ones pass
                                // through this check without any report.
                                if (frame != null)
                                {
                                    // Only the first transmitting node is compared. FirstOrDefault
                                    // gives null for an empty list, and the as cast gives null for
                                    // objects that are not INode; either way the publisher
                                    // comparison is skipped.
                                    var txNode = signal.TxNodes.FirstOrDefault() as ICOMdbLib.INode;
                                    if (txNode != null && publishedByEntry != null)
                                    {
                                        // A master node's name is compared as it stands, any other
                                        // node's name after GetOrginalName. Example: published-by
                                        // value M and a first tx node that is a slave whose
                                        // converted name is N, so a warning goes on the signal's
                                        // entry line.
                                        string publisherName = txNode as ICOMdbLib.ILINMasterNode != null ? txNode.Name : LINFormat.GetOrginalName(txNode.Name, ldf);
                                        if (publisherName != publishedByEntry.Value)
                                        {
                                            SubmitError(signalEntry.Line, CheckerResources.ErrorDescMappingSignalPuplisherInvalid, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(signal.Name, ldf), publishedByEntry.Value, ldf), string.Empty, errorSeverity.warning);
                                            success = false;
                                        }
                                    }
                                    // Each subscriber whose converted name equals the published-by
                                    // value is reported, so a node listed as both publisher and
                                    // subscriber yields one warning per match. A null or empty
                                    // RxNodes yields the no-subscriber warning instead.
                                    if (signal.RxNodes != null && 0 < signal.RxNodes.Count)
                                    {
                                        foreach (var subscriber in signal.RxNodes)
                                        {
                                            if (publishedByEntry != null && publishedByEntry.Value == LINFormat.GetOrginalName(subscriber.Name, ldf))
                                            {
                                                SubmitError(signalEntry.Line, CheckerResources.ErrorDescMappingPublisherAndSubsrciberMustDiffer, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(signal.Name, ldf), LINFormat.GetOrginalName(subscriber.Name, ldf)), string.Empty, errorSeverity.warning);
                                                success = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        SubmitError(signalEntry.Line, CheckerResources.ErrorDescMappingNoSignalSubscriber, LINFormat.GetOrginalName(signal.Name, ldf), string.Empty, errorSeverity.warning);
                                        success = false;
                                    }
                                    // Byte array signals get protocol checks, for the publisher
                                    // only when published-by is present. A slave publisher with a
                                    // 1.x protocol version is reported with its own version. Any
                                    // other publisher, including a null first tx node, is reported
                                    // only when the LDF as a whole is 1.x, quoting the LDF's
                                    // version.
                                    if (signal.LDFSignalSpecialValues.IsByteArray)
                                    {
                                        if (publishedByEntry != null)
                                        {
                                            var slave = txNode as ICOMdbLib.ILINSlaveNode;
                                            if (slave != null)
                                            {
                                                if (CheckerDatabase.Is1xVersion(slave.ProtocolVersion))
                                                {
                                                    SubmitError(signalEntry.Line, string.Format(CheckerResources.ErrorDescMappingInvalidSignalPublisher, slave.ProtocolVersion), string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(signal.Name, ldf), LINFormat.GetOrginalName(txNode.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }
                                            }
                                            else if (CheckerDatabase.Is1xVersion(ldf))
                                            {
                                                // When txNode is null, the published-by value is
                                                // used as the node name in the message.
                                                SubmitError(signalEntry.Line, string.Format(CheckerResources.ErrorDescMappingInvalidSignalPublisher, CheckerDatabase.ProtocolVersion(ldf)), string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(signal.Name, ldf), LINFormat.GetOrginalName(txNode?.Name ?? publishedByEntry.Value, ldf)), string.Empty, errorSeverity.warning);
                                                success = false;
                                            }
                                        }
                                        // Subscribers follow the same rule one by one: a slave is
                                        // judged by its own protocol version, and a non-slave node
                                        // by the LDF's version.
                                        if (signal.RxNodes != null)
                                        {
                                            foreach (var subscriber in signal.RxNodes)
                                            {
                                                var slave = subscriber as ICOMdbLib.ILINSlaveNode;
                                                if (slave != null)
                                                {
                                                    if (CheckerDatabase.Is1xVersion(slave.ProtocolVersion))
                                                    {
                                                        SubmitError(signalEntry.Line, string.Format(CheckerResources.ErrorDescMappingInvalidSignalSubscriber, slave.ProtocolVersion), string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(signal.Name, ldf), LINFormat.GetOrginalName(subscriber.Name, ldf)), string.Empty, errorSeverity.warning);
                                                        success = false;
                                                    }
                                                }
                                                else if (CheckerDatabase.Is1xVersion(ldf))
                                                {
                                                    SubmitError(signalEntry.Line, string.Format(CheckerResources.ErrorDescMappingInvalidSignalSubscriber, CheckerDatabase.ProtocolVersion(ldf)), string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(signal.Name, ldf), LINFormat.GetOrginalName(subscriber.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return success;
            }
        }

        /// <summary>
        /// Checks frame layouts: the associated frames of event-triggered frames, dynamic-ID frames
        /// against slave protocol versions, and each unconditional frame's bit mapping for range,
        /// byte-boundary spans, overlaps and unused bytes. Without a LIN bus it returns true and
        /// reports nothing.
        /// </summary>
        private class MC0406FrameInvalid : LINMappingCheckBase
        {
            public MC0406FrameInvalid()
                : base(406)
            {
                predefinedRequirements = new uint[] { 102 };
            }

            internal override bool Run(LDFReader ldf)
            {
                bool success = true;

                var bus = CheckerDatabase.LINBus(ldf);
                if (bus != null)
                {
                    // ids gathers the IDs of associated frames from event-triggered frames that
                    // pass the entry test below, each recorded before that frame's tests run. The
                    // unused-byte scan later skips byte 0 for any frame whose ID is listed here.
                    List<uint> ids = new List<uint>();
                    var triggeredFrames = CheckerDatabase.EventTriggeredFrames(ldf);
                    var triggeredFramesContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFEventTriggeredFrames);
                    if (triggeredFrames != null && triggeredFramesContainer != null && triggeredFramesContainer.IsValid())
                    {
                        foreach (var trFrame in triggeredFrames)
                        {
                            var trFrameEntry = triggeredFramesContainer.FindContainer(LINFormat.GetOrginalName(trFrame.Name, ldf));
                            // Only model entries whose frame type is DAL_LF_ETF and that have
                            // associated frames are examined.
                            if (trFrameEntry != null && trFrameEntry.IsValid() && trFrame.FrameType == ICOMdbLib.LINFrameType.DAL_LF_ETF && trFrame.AssociatedFrames != null)
                            {
                                // publishers is reset for each event-triggered frame, so one node
                                // may publish associated frames of different event-triggered
                                // frames without a warning.
                                List<ICOMdbLib.INode> publishers = new List<ICOMdbLib.INode>();
                                foreach (ICOMdbLib.ILINUnconditionalFrame associatedFrame in trFrame.AssociatedFrames)
                                {
                                    ids.Add(associatedFrame.ID);
                                    if (associatedFrame.MappedSignals != null)
                                    {
                                        foreach (ICOMdbLib.IMappedSignal mapping in associatedFrame.MappedSignals)
                                        {
                                            bool isMotorola = CheckerDatabase.IsMotorola(ldf);
                                            // A signal whose comparable start lies in bits 0 to 7,
                                            // the first byte, is reported. break stops at the
                                            // first such signal, so each associated frame yields
                                            // at most one of these warnings. Example: start 3
                                            // gives a warning; start 8 gives none.
                                            if (8 > LINEncoding.ComparableSignalStart(isMotorola, (int)mapping.Startbit))
                                            {
                                                SubmitError(trFrameEntry.Line, CheckerResources.ErrorDescMappingEVTEmptyFstByte, LINFormat.GetOrginalName(trFrame.Name, ldf), string.Empty, errorSeverity.warning);
                                                success = false;
                                                break;
                                            }
                                        }
                                    }
                                    // Only associated frames with exactly one tx node take part.
                                    // The first frame from a node is remembered; each later frame
                                    // from the same node in the same event-triggered frame is
                                    // reported.
                                    if (associatedFrame.TxNodes != null && 1 == associatedFrame.TxNodes.Count)
                                    {
                                        if (publishers.Contains(associatedFrame.TxNodes[0]))
                                        {
                                            SubmitError(trFrameEntry.Line, string.Format(CheckerResources.ErrorDescModellingETFAssociatedFramesPublisher), string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(trFrame.Name, ldf), LINFormat.GetOrginalName(associatedFrame.Name, ldf)), string.Empty, errorSeverity.warning);
                                            success = false;
                                        }
                                        else
                                        {
                                            publishers.Add(associatedFrame.TxNodes[0]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    var linFrames = CheckerDatabase.Frames(ldf);
                    var framesContainer = ldf.Model.FindContainer(CheckerResources.KeywordLDFFrames);
                    if (linFrames != null && framesContainer != null && framesContainer.IsValid())
                    {
                        foreach (var frame in linFrames)
                        {
                            var frameEntry = framesContainer.FindContainer(LINFormat.GetOrginalName(frame.Name, ldf));
                            if (frameEntry != null && frameEntry.IsValid())
                            {
                                // For a dynamic-ID frame, each slave that sends or receives it
                                // must have a protocol version higher than
                                // KeywordLIN13ProtocolVersion. Nodes that are not slaves fail the
                                // as cast and are skipped. The hint text states the expected
                                // protocol as >= 2.0.
                                if (frame.IsDynamicID)
                                {
                                    foreach (var node in frame.TxNodes)
                                    {
                                        var fNode = node as ICOMdbLib.ILINSlaveNode;
                                        if (fNode != null)
                                        {
                                            if (!CheckerDatabase.IsHigherThanSpecificProtocolVersion(fNode.ProtocolVersion, CheckerResources.KeywordLIN13ProtocolVersion))
                                            {
                                                SubmitError(frameEntry.Line, CheckerResources.ErrorDescMappingDynamicFramesTx, LINFormat.GetOrginalName(fNode.Name, ldf), CheckerResources.KeywordLDFProtocol + " >= 2.0", errorSeverity.warning);
                                                success = false;
                                            }
                                        }
                                    }
                                    foreach (var node in frame.RxNodes)
                                    {
                                        var fNode = node as ICOMdbLib.ILINSlaveNode;
                                        if (fNode != null)
                                        {
                                            if (!CheckerDatabase.IsHigherThanSpecificProtocolVersion(fNode.ProtocolVersion, CheckerResources.KeywordLIN13ProtocolVersion))
                                            {
                                                SubmitError(frameEntry.Line, CheckerResources.ErrorDescMappingDynamicFramesRx, LINFormat.GetOrginalName(fNode.Name, ldf), CheckerResources.KeywordLDFProtocol + " >= 2.0", errorSeverity.warning);
                                                success = false;
                                            }
                                        }
                                    }
                                }

                                // One flag per bit of the frame, filled in mapping order. A flag
                                // that is already set when a later signal reaches it marks an
                                // overlap. Frames that are not unconditional still get the array
                                // but skip the mapping and unused-byte steps.
                                bool[] mappedBits = new bool[frame.Size * 8];

                                var unconditionalFrame = frame as ICOMdbLib.ILINUnconditionalFrame;
                                if (unconditionalFrame != null)
                                {
                                    foreach (var mapping in unconditionalFrame.MappedSignals)
                                    {
                                        if (mapping.Signal != null)
                                        {
                                            bool isMotorola = CheckerDatabase.IsMotorola(ldf);
                                            // Both ends come from LINEncoding, using the start
                                            // bit, the bit count and the LDF's byte order, and
                                            // they are used directly as indexes into mappedBits.
                                            int firstCmpBit = LINEncoding.ComparableSignalStart(isMotorola, (int)mapping.Startbit);
                                            int lastCmpBit = LINEncoding.ComparableSignalEnd(isMotorola, (int)mapping.Startbit, (int)mapping.Signal.Bitcount);

                                            // The byte-boundary rule applies only to J2602 files
                                            // or to files whose version equals
                                            // KeywordLIN20ProtocolVersion.
                                            if (CheckerDatabase.IsJ2602(ldf) || CheckerDatabase.IsEqualVersion(ldf, CheckerResources.KeywordLIN20ProtocolVersion))
                                            {
                                                // boundaries counts the byte boundaries the signal
                                                // crosses. Example: bits 5 to 20 give 20/8 - 5/8 = 2
                                                // - 0 = 2, so a plain signal spans three bytes and
                                                // is reported; bits 6 to 13 give 1 - 0 = 1 and pass.
                                                int boundaries = (lastCmpBit / 8) - (firstCmpBit / 8);
                                                // A plain signal may cross at most one boundary,
                                                // covering two bytes; a byte array may cross up to
                                                // seven, covering eight bytes.
                                                if (!mapping.Signal.LDFSignalSpecialValues.IsByteArray && 1 < boundaries)
                                                {
                                                    SubmitError(frameEntry.Line, CheckerResources.ErrorDescMappingSignalOverlapsMoreThanTwoByteBoundaries, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(frame.Name, ldf), LINFormat.GetOrginalName(mapping.Signal.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }
                                                else if (mapping.Signal.LDFSignalSpecialValues.IsByteArray && 7 < boundaries)
                                                {
                                                    SubmitError(frameEntry.Line, CheckerResources.ErrorDescMappingSignalOverlapsMoreThanEightByteBoundaries, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(frame.Name, ldf), LINFormat.GetOrginalName(mapping.Signal.Name, ldf)), string.Empty, errorSeverity.warning);
                                                    success = false;
                                                }
                                            }

                                            // Example: a 2-byte frame has bits 0 to 15, so a
                                            // signal ending at bit 16 or starting below 0 is
                                            // reported. Its in-range bits still go through the
                                            // overlap scan.
                                            if (firstCmpBit < 0 || lastCmpBit >= 8 * unconditionalFrame.Size)
                                            {
                                                SubmitError(frameEntry.Line, CheckerResources.ErrorDescMappingSignalOutOfFrame, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(frame.Name, ldf), LINFormat.GetOrginalName(mapping.Signal.Name, ldf)), string.Empty, errorSeverity.warning);
                                                success = false;
                                            }
                                            // A reversed range means LINEncoding gave an end
                                            // before the start; such a mapping marks no bits,
                                            // CheckFailed is called, and success is set to false
                                            // whatever CheckFailed returns.
                                            if (firstCmpBit <= lastCmpBit)
                                            {
                                                for (int bit = firstCmpBit; bit <= lastCmpBit; ++bit)
                                                {
                                                    // Bits past the frame end are skipped, so a signal
                                                    // that was already reported as out of frame cannot
                                                    // index outside mappedBits.
                                                    if (bit < mappedBits.Length)
                                                    {
                                                        // At the first bit that is already set, the signal
                                                        // is reported once and the scan stops, so its
                                                        // remaining bits stay unmarked. The signal named is
                                                        // the later one in mapping order.
                                                        if (mappedBits[bit] == true)
                                                        {
                                                            SubmitError(frameEntry.Line, CheckerResources.ErrorDescMappingSignalOverlap, string.Format(CheckerResources.ErrorDescSource_4, LINFormat.GetOrginalName(frame.Name, ldf), LINFormat.GetOrginalName(mapping.Signal.Name, ldf)), string.Empty, errorSeverity.warning);
                                                            success = false;
                                                            break;
                                                        }
                                                        mappedBits[bit] = true;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                CheckFailed();
                                                success = false;
                                            }
                                        }
                                    }
                                    int start = 0;
                                    // Matching is by frame ID. For IDs collected in ids the scan
                                    // starts at bit 8, so byte 0, which those frames are warned
                                    // for using, is never counted as unused.
                                    if (ids.Contains(frame.ID))
                                    {
                                        start = 8;
                                    }
                                    // The scan covers whole bytes only; i + 7 < mappedBits.Length
                                    // keeps every test inside the array. Only the first fully
                                    // unmapped byte is reported, as a notification, and break ends
                                    // the scan. Example: a 2-byte frame with only bits 0 to 7
                                    // mapped has an empty byte at i = 8, giving one notification.
                                    for (int i = start; i + 7 < mappedBits.Length; i += 8)
                                    {
                                        if (mappedBits[i] == false &&
                                            mappedBits[i + 1] == false &&
                                            mappedBits[i + 2] == false &&
                                            mappedBits[i + 3] == false &&
                                            mappedBits[i + 4] == false &&
                                            mappedBits[i + 5] == false &&
                                            mappedBits[i + 6] == false &&
                                            mappedBits[i + 7] == false)
                                        {
                                            SubmitError(frameEntry.Line, CheckerResources.ErrorDescMappingUnusedBytesInFrame, LINFormat.GetOrginalName(frame.Name, ldf), string.Empty, errorSeverity.notification);
                                            success = false;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return success;
            }
        }
    }
}
