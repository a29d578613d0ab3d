/*
 * Builds an executable application from the JSON setup named on the command line, hands it to the
 * component's port, then drives the master as the host and simulator would. Processes are built
 * first, because packages join their signals by process name and access index. Node states from
 * the same JSON then go into the session's runtime data. Deadlock detection runs at the given
 * tick, and runs again after Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Simulator;

namespace torneTec.Veos.Components.Example
{
    /// <summary>
    /// Plays the host platform's part, and nothing more, on an executable application and its node
    /// states read from the JSON file named on the command line.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Initialize creates and connects the parts, and GetPort would throw
            // InvalidOperationException before it.
            var component = new PortCommunicationComponent();
            component.Initialize();
            var portCommunication = component.GetPort<IPortCommunication>();

            // Every JsonElement read below belongs to this document, so all reading, including the
            // second pass over node states, stays inside this block.
            using (var setup = JsonDocument.Parse(File.ReadAllText(args[0])))
            {
                var root = setup.RootElement;
                // ToList runs CreateProcess once per entry; a lazy sequence would build new
                // process objects on each enumeration, leaving the packages wired to other objects
                // than the executable holds.
                var processes = root.GetProperty("processes").EnumerateArray().Select(CreateProcess).ToList();
                var packages = root.GetProperty("packages").EnumerateArray().Select(p => CreatePackage(p, processes)).ToList();
                var tick = root.GetProperty("tick").GetUInt64();

                // Disposing the master releases the session, after which node states can no longer
                // be written to it.
                using (var master = portCommunication.CreatePortCommunicationMaster(new ExecutableApplication(processes, packages)))
                {
                    Console.WriteLine($"SessionId: {master.SessionId}");
                    foreach (var process in processes)
                    {
                        Console.WriteLine($"ContainsVpu({process.Name}): {master.ContainsVpu(process.Id)}");
                    }

                    // Node states are not in the data model, so this second pass stands in for the
                    // simulator writing them.
                    foreach (var process in root.GetProperty("processes").EnumerateArray())
                    {
                        var state = process.GetProperty("nodeState");
                        var blockedOn = state.GetProperty("blockedOnInPort");
                        // A null blockedOnInPort becomes NotBlocked, and a number is the access
                        // index of the awaited in port, e.g. 0 for a process whose only in port
                        // has accessIndex 0.
                        NodeStateWriter.SetNodeState(
                            master.SessionId,
                            process.GetProperty("id").GetGuid(),
                            state.GetProperty("updateTimestamp").GetUInt64(),
                            blockedOn.ValueKind == JsonValueKind.Null ? NodeStateWriter.NotBlocked : blockedOn.GetUInt32(),
                            state.GetProperty("inProgress").GetBoolean(),
                            state.GetProperty("disconnected").GetBoolean());
                    }

                    Console.WriteLine($"DetectAndLogDeadlocks({tick}):");
                    Console.WriteLine(master.DetectAndLogDeadlocks(tick));
                    // Reset clears the node states written above, as the tests check, so the
                    // second detection prints False.
                    master.Reset();
                    Console.WriteLine($"After Reset, DetectAndLogDeadlocks({tick}):");
                    Console.WriteLine(master.DetectAndLogDeadlocks(tick));
                }
            }
        }

        /// <summary>
        /// Enum.Parse needs an exact member name such as "Standard", and throws otherwise;
        /// debugSymbols true gives process A the symbol file A.pdb.
        /// </summary>
        private static ApplicationProcess CreateProcess(JsonElement setup)
        {
            var name = setup.GetProperty("name").GetString();
            var process = new ApplicationProcess(setup.GetProperty("id").GetGuid(), name)
            {
                ApplicationProcessKind = Enum.Parse<ApplicationProcessKind>(setup.GetProperty("kind").GetString()),
            };

            if (setup.GetProperty("debugSymbols").GetBoolean())
            {
                process.FileReferences.DebugSymbolFile = new ElementReference<string>(name + ".pdb");
            }

            foreach (var port in setup.GetProperty("inPorts").EnumerateArray())
            {
                // The signal constructors add each signal to its process; SetPort fills the
                // properties both port kinds share.
                SetPort(new InSignal(process) { InitialValues = port.GetProperty("initialValues").EnumerateArray().Select(v => v.GetDouble()).ToArray() }, port);
            }

            foreach (var port in setup.GetProperty("outPorts").EnumerateArray())
            {
                SetPort(new OutSignal(process), port);
            }

            return process;
        }

        /// <summary>
        /// All six properties must be present, or GetProperty throws KeyNotFoundException; elements
        /// replaces the default of one.
        /// </summary>
        private static void SetPort(Signal signal, JsonElement setup)
        {
            signal.AccessIndex = setup.GetProperty("accessIndex").GetUInt32();
            signal.DataType = Enum.Parse<SignalDataType>(setup.GetProperty("dataType").GetString());
            signal.NumberOfElements = setup.GetProperty("elements").GetUInt32();
            signal.IsVectorial = setup.GetProperty("vectorial").GetBoolean();
            signal.Origin = setup.GetProperty("origin").GetString();
            signal.FunctionModuleId = setup.GetProperty("functionModule").GetString();
        }

        /// <summary>
        /// A connection names the sending process and the access index of its out port, and the
        /// receiving process and the access index of its in port.
        /// </summary>
        private static CommunicationPackage CreatePackage(JsonElement setup, List<ApplicationProcess> processes)
        {
            var package = new CommunicationPackage(setup.GetProperty("id").GetGuid(), Enum.Parse<CommunicationProtocol>(setup.GetProperty("protocol").GetString()));
            foreach (var connection in setup.GetProperty("connections").EnumerateArray())
            {
                // Process names act as unique keys: a name matching no process or several throws
                // InvalidOperationException, as does an access index matching no port or more than
                // one.
                var sender = processes.Single(p => p.Name == connection.GetProperty("from").GetString());
                var receiver = processes.Single(p => p.Name == connection.GetProperty("to").GetString());
                // The connection adds itself to the package, so the result is not kept.
                new SignalConnection(
                    package,
                    sender.GetOutSignalsRecursively().Single(s => s.AccessIndex == connection.GetProperty("outPort").GetUInt32()),
                    receiver.GetInSignalsRecursively().Single(s => s.AccessIndex == connection.GetProperty("inPort").GetUInt32()));
            }

            return package;
        }
    }
}
