using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using Qualevex.BTIF;
using Qualevex.RemoteInterfaceFactory;
using Xunit;

namespace RemoteInterfaceFactoryTests
{
    public class Total : ComponentIF
    {
        int total;

        public int Add(int n)
        {
            return total += n;
        }
    }

    // the stand-in server, in its own process: in this AppDomain the first call would hang
    public class ServerProcess : IDisposable
    {
        Process server = Process.Start(new ProcessStartInfo("mono", "ComponentServer.exe 8086 RemoteInterfaceFactoryTests.dll " + typeof(Total))
        {
            WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            UseShellExecute = false,
            RedirectStandardOutput = true
        });

        public ServerProcess()
        {
            // Blocks until the server prints its ready line, so no test connects before the port
            // is listening.
            server.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            server.Kill();
        }
    }

    public class RemoteInterfaceFactoryTests : IClassFixture<ServerProcess>
    {
        class NamelessChannel : IChannel
        {
            public string ChannelName => null;
            public int ChannelPriority => 0;
            public string Parse(string url, out string objectURI) => objectURI = null;
        }

        [Fact]
        public void CallsRunOnTheServer()
        {
            Total total = new RemoteInterfaceFactory("127.0.0.1", "8086").CreateRemoteInterface<Total>(typeof(Total));
            Assert.True(RemotingServices.IsTransparentProxy(total));
            // The server's total carries over from other tests in any order, so adding zero reads
            // the current value; with start 3, adding 5 must give 8.
            int start = total.Add(0);
            Assert.Equal(start + 5, total.Add(5));
        }

        [Fact]
        public void ConnectingAgainKeepsWorking()
        {
            int start = new RemoteInterfaceFactory("127.0.0.1", "8086").CreateRemoteInterface<Total>(typeof(Total)).Add(1);
            RemoteInterfaceFactory factory = new RemoteInterfaceFactory("127.0.0.1", "8086");
            // A second factory must reach the same singleton, so the earlier Add(1) still counts.
            Assert.Equal(start + 2, factory.CreateRemoteInterface<Total>(typeof(Total)).Add(2));
            Assert.Equal("", factory.GetLastError());
        }

        [Fact]
        public void ConstructorErrorIsReported()
        {
            NamelessChannel nameless = new NamelessChannel();
            // The nameless channel is expected to make the factory's constructor fail and report
            // the failure through GetLastError rather than throw.
            ChannelServices.RegisterChannel(nameless, false);
            try
            {
                string error = new RemoteInterfaceFactory("127.0.0.1", "8086").GetLastError();
                Assert.StartsWith("Void .ctor(System.String, System.String) : Error : Object reference not set", error);
            }
            finally
            {
                // Unregistering keeps the nameless channel from reaching other tests.
                ChannelServices.UnregisterChannel(nameless);
            }
        }
    }
}
