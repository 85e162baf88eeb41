using System;
using Qualevex.BTIF;
using Qualevex.RemoteInterfaceFactory;

namespace Example
{
    // a component that the stand-in server loads from this assembly; its total lives on the server
    public class Counter : ComponentIF
    {
        int total;

        public int Add(int n)
        {
            return total += n;
        }
    }

    class Program
    {
        // Example <address> <port> <number>...
        static void Main(string[] args)
        {
            RemoteInterfaceFactory factory = new RemoteInterfaceFactory(args[0], args[1]);
            Counter counter = factory.CreateRemoteInterface<Counter>(typeof(Counter));
            for (int i = 2; i < args.Length; i++)
            {
                Console.WriteLine(counter.Add(int.Parse(args[i])));
            }
        }
    }
}
