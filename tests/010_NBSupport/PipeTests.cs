/*
 * Runs the service's named-pipe server on a background thread and drives it with the real client
 * library. xUnit builds a new instance for each test, so each test gets its own machine folder and
 * server thread. The server is stopped and the folder deleted in Dispose.
 */
using System;
using System.Threading;
using IXTERIO;
using NamedPipeClientLib;
using Xunit;

namespace Pelravel.Tests.NBSupport
{
    /// <summary>
    /// The service's pipe server on a thread and the real client, over the kernel32 stand-in.
    /// </summary>
    public class PipeTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so PELRAVEL_MACHINE already points at the
        /// copy when the server starts.
        /// </summary>
        readonly MachineFolder machine = new MachineFolder();
        readonly Thread server = new Thread(NativeNamedPipeServer.Run) { IsBackground = true };

        public PipeTests()
        {
            server.Start();
            // Polls up to 100 times, 20 ms apart (about 2 s), until a connection succeeds; the
            // loop ends quietly if it never does.
            for (int i = 0; i < 100 && !NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero); i++)
                Thread.Sleep(20);
        }

        public void Dispose()
        {
            StopServer();
            machine.Dispose();
        }

        void StopServer()
        {
            // Join waits at most 5 s for the server thread to end.
            server.Abort();
            server.Join(5000);
        }

        [Fact]
        public void WrittenMemoryChangesTheEcAndReadsBack()
        {
            bool success;
            uint value = NativeNamedPipeClient.ReadMemory(0xFC0008BF, out success);
            Assert.True(success);
            Assert.True(NativeNamedPipeClient.WriteMemory(0xFC0008BF, value | 0x10));
            Assert.Equal(value | 0x10, NativeNamedPipeClient.ReadMemory(0xFC0008BF, out success));
            Assert.True(success);
            Assert.Equal((byte)(value | 0x10), machine.Ec[0xBF]);
        }

        [Fact]
        public void WmiRequestsQueryAndSetTheTable()
        {
            // Requests take the form namespace:Q:class:property:row; S adds a value, and its reply
            // is "1" when the write succeeds.
            Assert.Equal("3", NativeNamedPipeClient.Transact(@"root\WMI:Q:PELRAVEL_Device:Device:0"));
            Assert.Equal("1", NativeNamedPipeClient.Transact(@"root\WMI:S:PELRAVEL_Device:Device:0:1"));
            Assert.Equal("1", NativeNamedPipeClient.Transact(@"root\WMI:Q:PELRAVEL_Device:Device:0"));
            Assert.Equal("0", NativeNamedPipeClient.Transact(@"root\WMI:Q:PELRAVEL_Device:Device:2"));
        }

        [Fact]
        public void BadRequestsGetAFailureReplyAndTheServerGoesOn()
        {
            int number;
            // Each of these requests must get a reply that is not an integer; the request itself
            // is the assertion message.
            foreach (string request in new[] { "", "garbage", @"root\WMI:Q:PELRAVEL_Device:Device", @"root\WMI:Q:PELRAVEL_Device:Device:9", "MEM:R:XYZ", "MEM:R:FC0008FE" })
                Assert.False(int.TryParse(NativeNamedPipeClient.Transact(request), out number), request);
            // The server must still answer normal queries after the bad requests.
            Assert.Equal("3", NativeNamedPipeClient.Transact(@"root\WMI:Q:PELRAVEL_Device:Device:0"));
        }

        [Fact]
        public void WithoutServerTheClientFailsWithoutThrowing()
        {
            // With the server stopped, each client call returns 0 or false without throwing.
            StopServer();
            bool success;
            Assert.Equal(0u, NativeNamedPipeClient.ReadMemory(0xFC0008BF, out success));
            Assert.False(success);
            Assert.False(NativeNamedPipeClient.WriteMemory(0xFC0008BF, 0));
            Assert.False(NativeNamedPipeClient.ConnectNamedPipeServer(IntPtr.Zero));
        }
    }
}
