using System;
using System.Linq;
using System.Threading;
using FenriLia.RTDevices;
using FenriLia.RTDevices.Channels;

namespace ChannelExample
{
    /// <summary>
    /// Usage: ChannelExample IP PORT BYTE... : sends the bytes as one protocol 5566 message over
    /// TCP and prints the reply.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            cthChannel Channel = new cthChannel(new cHardwarePort_TCPClient(args[0], args[1]), new cProtocolFund_5566());
            Channel.Launch();
            Channel.Write(new cMessage(args.Skip(2).Select(Byte.Parse).ToArray()));
            cMessage Reply = null;
            for (int i = 0; i < 50 && Reply == null; i++)
            {
                Thread.Sleep(100);
                Reply = Channel.Read();
            }
            Channel.Stop();
            Console.WriteLine(Reply != null ? "reply: " + String.Join(",", Reply.ToByteArray()) : "no reply");
            return Reply != null ? 0 : 1;
        }
    }
}
