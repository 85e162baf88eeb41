// Stand-in for the back-end server, which can't be had here: publishes each named type of an assembly
// at tcp://<address>:<port>/<full type name>.rem. Usage: ComponentServer <port> <assembly> <type>...
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

class ComponentServer
{
    static void Main(string[] args)
    {
        ChannelServices.RegisterChannel(new TcpChannel(int.Parse(args[0])), false);
        Assembly assembly = Assembly.LoadFrom(args[1]);
        for (int i = 2; i < args.Length; i++)
        {
            Type type = assembly.GetType(args[i], true);
            RemotingConfiguration.RegisterWellKnownServiceType(type, type + ".rem", WellKnownObjectMode.Singleton);
        }
        Console.WriteLine("ready on port " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
