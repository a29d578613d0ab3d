/*
 * Translates an executable application model into native runtime data. The private constructor
 * first registers each application process that has ports as a VPU, with its output and input
 * ports, and remembers its handle. It then groups all signal connections into bundles and adds
 * each bundle as one communication buffer from the sender VPU to the receiver VPU. VPUs must be
 * registered before bundles, because bundles look up their VPU handles. Finish turns the builder
 * into RuntimeData, and the builder is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Libraries.DataModel;
using JetBrains.Annotations;

// ReSharper disable ImplicitlyCapturedClosure
// ReSharper restore SuggestVarOrType_SimpleTypes

namespace torneTec.Veos.Components.PortCommunication.Internal
{
    /// <summary>
    /// One output-to-input access index pair inside a communication buffer; ToString gives, for
    /// example, "3 -&gt; 7".
    /// </summary>
    internal struct PortConnection
    {
        public ushort OutputAccessIndex;
        public ushort InputAccessIndex;

        public override string ToString()
        {
            return $"{OutputAccessIndex} -> {InputAccessIndex}";
        }
    }

    internal sealed class RuntimeDataFactory
    {
        [NotNull] private readonly RuntimeDataBuilder builder;
        /// <summary>
        /// Processes that AddVpu skips for having no ports get no entry.
        /// </summary>
        [NotNull] private readonly Dictionary<IApplicationProcess, VpuHandle> appProcToHandle = new Dictionary<IApplicationProcess, VpuHandle>();

        private RuntimeDataFactory([NotNull] IExecutableApplication executable, [NotNull] RuntimeDataBuilder builder)
        {
            this.builder = builder;

            foreach (var ap in executable.ApplicationProcesses)
            {
                AddVpu(ap);
            }

            AddConnectionBundles(executable.CommunicationPackages);
        }

        [NotNull]
        public static RuntimeData CreateRuntimeData(IExecutableApplication executable)
        {
            if (executable == null)
            {
                throw new ArgumentNullException(nameof(executable));
            }

            // The using block disposes the builder after Finish, and also when building throws.
            using (var builder = RuntimeDataBuilder.Create())
            {
                var factory = new RuntimeDataFactory(executable, builder);
                return factory.Finish();
            }
        }

        /// <summary>
        /// Any signal data type not listed here throws ArgumentOutOfRangeException, which aborts
        /// building the runtime data.
        /// </summary>
        [Pure]
        private static DataType ToDataType(SignalDataType signalDataType)
        {
            switch (signalDataType)
            {
                case SignalDataType.Boolean:
                    return DataType.Bool;
                case SignalDataType.SignedInt8:
                    return DataType.Int8;
                case SignalDataType.SignedInt16:
                    return DataType.Int16;
                case SignalDataType.SignedInt32:
                    return DataType.Int32;
                case SignalDataType.UnsignedInt8:
                    return DataType.UInt8;
                case SignalDataType.UnsignedInt16:
                    return DataType.UInt16;
                case SignalDataType.UnsignedInt32:
                    return DataType.UInt32;
                case SignalDataType.Single:
                    return DataType.Float32;
                case SignalDataType.Double:
                    return DataType.Float64;
                default:
                    throw new ArgumentOutOfRangeException(nameof(signalDataType), signalDataType, null);
            }
        }

        /// <summary>
        /// Connections with equal keys, compared by value across the tuple, share one bundle: same
        /// protocol, same package id, same sender process and function module, and same receiver
        /// process and function module.
        /// </summary>
        private static Tuple<CommunicationProtocol, Guid, Tuple<Guid, string>, Tuple<Guid, string>> CreateConnectionBundleKey(ISignalConnection conn)
        {
            var pkg = conn.Parent;
            // For FilePort the package id is replaced by Guid.Empty, so file-port connections
            // between the same modules merge even across packages.
            if (pkg.Protocol == CommunicationProtocol.FilePort)
            {
                return Tuple.Create(CommunicationProtocol.FilePort, Guid.Empty, CreateFunctionModuleKey(conn.OutSignalReference.Value),
                                    CreateFunctionModuleKey(conn.InSignalReference.Value));
            }

            return Tuple.Create(pkg.Protocol, pkg.Id, CreateFunctionModuleKey(conn.OutSignalReference.Value), CreateFunctionModuleKey(conn.InSignalReference.Value));
        }

        private static Tuple<Guid, string> CreateFunctionModuleKey(ISignal port)
        {
            // A null FunctionModuleId becomes an empty string, so null and empty ids fall into one
            // bucket.
            return Tuple.Create(port.Parent.ParentProcess.Id, port.FunctionModuleId ?? string.Empty);
        }

        [NotNull]
        private RuntimeData Finish()
        {
            return NativeMethods.Finish(builder);
        }

        private void AddVpu([NotNull] IApplicationProcess ap)
        {
            // Ports are registered sorted by access index.
            var inPorts = ap.GetInSignalsRecursively().OrderBy(p => p.AccessIndex).ToArray();
            var outPorts = ap.GetOutSignalsRecursively().OrderBy(p => p.AccessIndex).ToArray();

            // A process without any port is not registered as a VPU.
            if (inPorts.Length == 0 && outPorts.Length == 0)
            {
                return;
            }

            var vpuFlags = VpuFlags.None;

            // Actuator and switch receiver kinds get the Strict flag.
            if (ap.ApplicationProcessKind == ApplicationProcessKind.ActuatorReceiver ||
                ap.ApplicationProcessKind == ApplicationProcessKind.SwitchActuatorReceiver || ap.ApplicationProcessKind == ApplicationProcessKind.SwitchSensorReceiver)
            {
                vpuFlags |= VpuFlags.Strict;
            }

            // A debug symbol file marks the VPU as compiled for debug.
            if (ap.FileReferences.DebugSymbolFile.HasValue)
            {
                vpuFlags |= VpuFlags.CompiledForDebug;
            }

            // The port counts are passed up front, before the ports themselves are added.
            var vpu = NativeMethods.AddVpu(builder, ap.Id, vpuFlags, outPorts.Length, inPorts.Length);
            // Dictionary.Add throws ArgumentException if the same process appears twice.
            appProcToHandle.Add(ap, vpu);

            foreach (var outPort in outPorts)
            {
                var portFlags = PortFlags.Out;
                if (outPort.IsVectorial)
                {
                    portFlags |= PortFlags.Vector;
                }

                NativeMethods.AddOutPort(builder, vpu, outPort.AccessIndex, portFlags, ToDataType(outPort.DataType), outPort.NumberOfElements);
            }

            foreach (var inPort in inPorts)
            {
                var portFlags = PortFlags.In;
                if (inPort.IsVectorial)
                {
                    portFlags |= PortFlags.Vector;
                }

                NativeMethods.AddInPort(builder, vpu, inPort.AccessIndex, portFlags, ToDataType(inPort.DataType), inPort.NumberOfElements, inPort.InitialValues);
            }
        }

        private void AddConnectionBundles(IEnumerable<ICommunicationPackage> packages)
        {
            // Each bucket is one IGrouping, and a group is never empty.
            var connBuckets = from pkg in packages
                              from conn in pkg.SignalConnections
                              group conn by CreateConnectionBundleKey(conn);

            foreach (var bucket in connBuckets)
            {
                AddConnectionBundle(bucket);
            }
        }

        private void AddConnectionBundle([NotNull] IEnumerable<ISignalConnection> connections)
        {
            var ports = connections
                        .Select(sc => new PortConnection
                        {
                            OutputAccessIndex = (ushort)sc.OutSignalReference.Value.AccessIndex,
                            InputAccessIndex = (ushort)sc.InSignalReference.Value.AccessIndex,
                        })
                        .ToArray();

            // Every connection in a bucket shares its sender process, receiver process and
            // protocol through the key, so the first one stands for all of them.
            var sampleConn = connections.First();
            var receiverVpu = appProcToHandle[sampleConn.InSignalReference.Value.Parent.ParentProcess];
            var senderVpu = appProcToHandle[sampleConn.OutSignalReference.Value.Parent.ParentProcess];
            // Only BlockingDataExchange packages produce blocking buffers.
            var isBlocking = sampleConn.Parent.Protocol == CommunicationProtocol.BlockingDataExchange;
            NativeMethods.AddComBuffer(builder, senderVpu, receiverVpu, isBlocking, ports, ports.Length);
        }
    }
}
