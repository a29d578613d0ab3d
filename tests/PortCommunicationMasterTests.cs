/*
 * Each test wires processes A, B, C and the portless D through one package and writes node states
 * under the master's session. It then checks the result of DetectAndLogDeadlocks and the message
 * lines captured from the console. xUnit makes a new instance per test, so each test has its own
 * log and processes with fresh ids. Console.SetOut affects the whole process, so the collection
 * keeps the tests in it from running at the same time.
 */
using System;
using System.IO;
using System.Linq;
using torneTec.Veos.Components.PortCommunication.Internal.Deadlocks;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Simulator;
using Xunit;

namespace torneTec.Veos.Components.Tests
{
    /// <summary>
    /// Processes A, B and C each have one in port and one out port at access index 0; a test
    /// connects them and writes their node states as the simulator would. The message log is read
    /// from the console.
    /// </summary>
    [Collection("Message log")]
    public sealed class PortCommunicationMasterTests : IDisposable
    {
        /// <summary>
        /// Restored in Dispose; without it, later tests would keep writing into this test's log.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter log = new StringWriter();
        private readonly ApplicationProcess a = CreateProcess("A");
        private readonly ApplicationProcess b = CreateProcess("B");
        private readonly ApplicationProcess c = CreateProcess("C");
        /// <summary>
        /// D has no signals, so no connection reaches it and the master must not report it as a
        /// VPU.
        /// </summary>
        private readonly ApplicationProcess withoutPorts = new ApplicationProcess(Guid.NewGuid(), "D");

        public PortCommunicationMasterTests()
        {
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        [Fact]
        public void CreatedMasterHoldsTheProcessesWithPortsInANewSession()
        {
            using (var master = CreateMaster(CommunicationProtocol.BlockingDataExchange, (a, b)))
            using (var other = CreateMaster(CommunicationProtocol.BlockingDataExchange, (a, b)))
            {
                Assert.True(master.ContainsVpu(a.Id));
                Assert.False(master.ContainsVpu(withoutPorts.Id));
                Assert.False(master.ContainsVpu(Guid.NewGuid()));
                Assert.NotEqual(Guid.Empty, master.SessionId);
                Assert.NotEqual(other.SessionId, master.SessionId);
            }
        }

        [Fact]
        public void DetectsAndLogsADeadlockCycle()
        {
            using (var master = CreateMaster(CommunicationProtocol.BlockingDataExchange, (a, b), (b, a)))
            {
                SetBlocked(master, a);
                SetBlocked(master, b);

                // Under the cycle header, each edge opens a 300-1 context naming the waiting
                // process, the output process and the reason. The origins of the in port and out
                // port follow it, indented two spaces deeper. Replace drops the carriage returns
                // written on Windows.
                Assert.True(master.DetectAndLogDeadlocks(5));
                Assert.Equal(
                    "Error PortCommunication 99-300-2: B → A → B\n" +
                    "  Warning PortCommunication 99-300-1: B | A | This output port of A is blocked by an input port of this process\n" +
                    "    Warning PortCommunication 99-300-4: B.in\n" +
                    "    Warning PortCommunication 99-300-5: A.out\n" +
                    "  Warning PortCommunication 99-300-1: A | B | This output port of B is blocked by an input port of this process\n" +
                    "    Warning PortCommunication 99-300-4: A.in\n" +
                    "    Warning PortCommunication 99-300-5: B.out\n",
                    log.ToString().Replace("\r\n", "\n"));
            }
        }

        [Fact]
        public void ResetClearsTheNodeStates()
        {
            using (var master = CreateMaster(CommunicationProtocol.BlockingDataExchange, (a, b), (b, a)))
            {
                SetBlocked(master, a);
                SetBlocked(master, b);

                master.Reset();

                Assert.False(master.DetectAndLogDeadlocks(5));
            }
        }

        [Fact]
        public void DisposeReleasesTheRuntimeDataOnce()
        {
            var master = CreateMaster(CommunicationProtocol.BlockingDataExchange, (a, b));
            var sessionId = master.SessionId;

            // The second Dispose must not throw; afterwards the session is gone, so writing a node
            // state to it fails.
            master.Dispose();
            master.Dispose();

            Assert.False(NodeStateWriter.SetNodeState(sessionId, a.Id, 5, 0, true, false));
        }

        [Fact]
        public void LogsAChainWaitingOnTheCycleAsStarvation()
        {
            // The pair (a, c) makes C wait on A, so C hangs off the cycle and is reported as a
            // starvation chain after the cycle header.
            using (var master = CreateMaster(CommunicationProtocol.BlockingDataExchange, (a, b), (b, a), (a, c)))
            {
                SetBlocked(master, a);
                SetBlocked(master, b);
                SetBlocked(master, c);

                Assert.True(master.DetectAndLogDeadlocks(5));
                // Only header lines are compared; splitting on '\n' leaves a '\r' on Windows,
                // which TrimEnd drops.
                var headers = log.ToString().Split('\n').Where(l => l.StartsWith("Error")).ToArray();
                Assert.Equal(new[] { "Error PortCommunication 99-300-2: A → B → A", "Error PortCommunication 99-300-3: C → A" }, headers.Select(h => h.TrimEnd()));
            }
        }

        [Fact]
        public void SplitsEdgesThatNoRootReachesIntoAChain()
        {
            // A waits on B and on C, and B on A, so no edge is a root.
            Starvation Edge(ApplicationProcess waiting, ApplicationProcess output) =>
                new Starvation(new StarvationPort(waiting.Id, 0), new StarvationPort(output.Id, 0), StarvationReason.OutputBlocked);
            var graph = new WaitForGraph(Edge(a, b));
            graph.Add(Edge(a, c));
            graph.Add(Edge(b, a));

            var paths = graph.StarvationPaths.ToList();

            // The first path is the cycle, and the edge to C stands alone as the second.
            Assert.Equal(2, paths.Count);
            Assert.True(paths[0].IsDeadlockCycle);
            Assert.Equal(c.Id, Assert.Single(paths[1]).OutPort.VpuId);
        }

        /// <summary>
        /// Each case must return false and log nothing: both VPUs blocked at tick 0, both blocked
        /// over a FilePort package, and B running without being blocked.
        /// </summary>
        [Theory]
        [InlineData(CommunicationProtocol.BlockingDataExchange, 0UL, true)]
        [InlineData(CommunicationProtocol.FilePort, 5UL, true)]
        [InlineData(CommunicationProtocol.BlockingDataExchange, 5UL, false)]
        public void FindsNoDeadlockAtTheFirstTickWithoutBlockingCommunicationOrWhileAVpuRuns(CommunicationProtocol protocol, ulong tick, bool bIsBlocked)
        {
            using (var master = CreateMaster(protocol, (a, b), (b, a)))
            {
                SetBlocked(master, a, tick);
                // B reports the detection tick, so only the blocking flag, protocol or tick
                // separates the cases.
                Assert.True(NodeStateWriter.SetNodeState(master.SessionId, b.Id, tick, bIsBlocked ? 0 : NodeStateWriter.NotBlocked, true, false));

                Assert.False(master.DetectAndLogDeadlocks(tick));
                Assert.Empty(log.ToString());
            }
        }

        /// <summary>
        /// A waits on B and B on C; the state of B, the output process of A's edge, decides the
        /// reason.
        /// </summary>
        [Theory]
        [InlineData(5UL, false, false, true, "The connected output port is disconnected since its associated VPU is missing")]
        [InlineData(4UL, false, false, false, "This output port of B is not updated since the current simulation cycle")]
        [InlineData(5UL, true, true, false, "This output port of B is blocked by an input port of this process")]
        [InlineData(5UL, false, false, false, "This output port of B was not updated during its latest output callback")]
        public void LogsTheStarvationReasonOfTheOutputProcess(ulong bTimestamp, bool bInProgress, bool bIsBlocked, bool bDisconnected, string reason)
        {
            // A is blocked at tick 5 waiting on B. The rows give B as disconnected; with a
            // timestamp of 4, older than tick 5; in progress and blocked itself; and current but
            // neither running nor blocked.
            using (var master = CreateMaster(CommunicationProtocol.BlockingDataExchange, (b, a), (c, b)))
            {
                SetBlocked(master, a);
                Assert.True(NodeStateWriter.SetNodeState(master.SessionId, b.Id, bTimestamp, bIsBlocked ? 0 : NodeStateWriter.NotBlocked, bInProgress, bDisconnected));

                Assert.True(master.DetectAndLogDeadlocks(5));
                // This log is not normalised, so the expected line ends in Environment.NewLine.
                Assert.Contains("Warning PortCommunication 99-300-1: A | B | " + reason + Environment.NewLine, log.ToString());
            }
        }

        /// <summary>
        /// Static because instance field initializers cannot call instance methods. Both signals
        /// keep access index 0, and their origins, such as A.in, are what the log prints.
        /// </summary>
        private static ApplicationProcess CreateProcess(string name)
        {
            var process = new ApplicationProcess(Guid.NewGuid(), name);
            new InSignal(process) { DataType = SignalDataType.Double, InitialValues = new[] { 0.0 }, Origin = name + ".in" };
            new OutSignal(process) { DataType = SignalDataType.Double, Origin = name + ".out" };
            return process;
        }

        private static void SetBlocked(IPortCommunicationMaster master, ApplicationProcess process, ulong tick = 5)
        {
            // In progress, blocked on in port 0 and stamped at the default tick 5, the tick the
            // tests detect at; the assert proves the session knows the VPU.
            Assert.True(NodeStateWriter.SetNodeState(master.SessionId, process.Id, tick, 0, true, false));
        }

        /// <summary>
        /// Each pair connects the out port of a process to the in port of the process that waits on
        /// it.
        /// </summary>
        private IPortCommunicationMaster CreateMaster(CommunicationProtocol protocol, params (ApplicationProcess Sender, ApplicationProcess Receiver)[] connections)
        {
            var package = new CommunicationPackage(Guid.NewGuid(), protocol);
            foreach (var (sender, receiver) in connections)
            {
                // Single works because each process has exactly one signal of each kind.
                new SignalConnection(package, sender.GetOutSignalsRecursively().Single(), receiver.GetInSignalsRecursively().Single());
            }

            var component = new PortCommunicationComponent();
            component.Initialize();
            // All four processes go into every executable, connected or not, and each master comes
            // from a fresh component.
            var executable = new ExecutableApplication(new[] { a, b, c, withoutPorts }, new[] { package });
            return component.GetPort<IPortCommunication>().CreatePortCommunicationMaster(executable);
        }
    }
}
