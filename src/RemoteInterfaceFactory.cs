using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using  Qualevex.BTIF;
using System.Diagnostics;

namespace Qualevex.RemoteInterfaceFactory
{
    public class RemoteInterfaceFactory
    {
        string addr;
        string port;
        TcpChannel clientChannel;
        string lastError = "";

        public RemoteInterfaceFactory(string tcpAddr, string tcpPort)
        {
            addr = tcpAddr;
            port = tcpPort;
            lastError = "";
            try
            {
                // Default TcpChannel with no port, so it opens no listener here and serves only
                // outgoing calls.
                clientChannel = new TcpChannel();
                // check if the channel ist registrated and unregistrated
                foreach (IChannel itemChan in ChannelServices.RegisteredChannels)
                {
                    if (itemChan.ChannelName.Equals(clientChannel.ChannelName))
                    {
                        ChannelServices.UnregisterChannel(itemChan);
                    }
                }
                // after it registrated the channel again availible
                ChannelServices.RegisterChannel(clientChannel, false);
            }
            catch (Exception e)
            {
                // Failures are not rethrown, so a caller has to check GetLastError after
                // construction.
                DebugMsg("Error : " + e.Message);
            }        
        }

        public T CreateRemoteInterface<T>(Type ifType) where T : ComponentIF
        {
            string rem_interface_type = ifType.ToString() + ".rem";
            Type type = ifType;
            string url;

            url = "tcp://" + addr + ":" + port + "/" + rem_interface_type;
            // register the IF (running on the Server) as a valid type on the client
            WellKnownClientTypeEntry entry = new WellKnownClientTypeEntry(type, url);
            // check if the type was already registrated

            WellKnownClientTypeEntry[] allregisteredTypes = RemotingConfiguration.GetRegisteredWellKnownClientTypes();
            // Registering the same type twice fails, so only the first call registers it. That
            // first URL stays in the registration even if a later factory uses another addr or
            // port.
            bool newTypeRegistrating = true;
            foreach (WellKnownClientTypeEntry item in allregisteredTypes)
            {
                if (item.TypeName == entry.TypeName)
                {
                    newTypeRegistrating = false;
                    break;
                }
            }
            if (newTypeRegistrating)
            {
                RemotingConfiguration.RegisterWellKnownClientType(entry);
            }

            // get the interface (interface itself is derivided from MarshalByRef object and can "be passed" to the server !!) via the cleint channel
            return (T)Activator.GetObject(type, url);
        }

        private object CreateRemoteObject(Type type)
        {
            string url;
            string rem_interface_type = type.ToString() + ".rem";
            // convert t in a String 
            url = "tcp://" + addr + ":" + port + "/" + rem_interface_type;
            // register the IF (running on the Server) as a valid type on the client
            WellKnownClientTypeEntry entry = new WellKnownClientTypeEntry(type, url);
            RemotingConfiguration.RegisterWellKnownClientType(entry);

            string newu="";
            var newsink = clientChannel.CreateMessageSink(url, null, out newu);
            DebugMsg("The URI of the message sink is " + newu);
            if (newsink != null)
            {
                DebugMsg("The type of the message sink is " + newsink.GetType().ToString());
            }

            // Needs a public parameterless constructor. The client type registered above sends
            // this construction to the url.
            var constructor = type.GetConstructor(Type.EmptyTypes);
            return constructor.Invoke(null);
        }

        public string GetLastError()
        {
            return lastError;
        }

        private void DebugMsg(string msg)
        {
            StackTrace stackTrace = new StackTrace();
            // Frame 1 is the caller, so lastError names the method that reported the message.
            StackFrame stackFrame = stackTrace.GetFrame(1);
            string methodName = stackFrame.GetMethod().ToString();
            System.Console.ForegroundColor = ConsoleColor.Red;
            lastError = methodName + " : " + msg;
            System.Console.WriteLine(lastError);
            System.Console.ResetColor();
        }
    }
}
