// Stand-in for the PIC-4052 unit, a device that is not rebuilt here. It reads protocol 5566
// frames on standard input and answers on standard output, so socat can put it on a pty
// (serial port) or behind a TCP port. It keeps the unit's settings in memory.
using System;
using System.Collections;
using System.IO;
using FenriLia.RTDevices.Channels;

namespace PIC4052Unit
{
    static class Program
    {
        // out1, out2, out3, grp, levels, adr
        static byte[] Settings = { 5, 6, 7, 20, 0x05, 3 };

        static byte[] Answer(byte[] Request)
        {
            if (Request[0] == 0x03)
                return new byte[] { 0x03, 0x16, Settings[0], Settings[1], Settings[2], 0x00, Settings[3], Settings[4], Settings[5] };
            if (Request[0] != 0x04)
                return null;
            if (Request.Length != 9 || Request[1] != 0x16)
                return new byte[] { 0x04, 0x01 };
            Settings = new byte[] { Request[2], Request[3], Request[4], Request[6], Request[7], Request[8] };
            return new byte[] { 0x04, 0x00 };
        }

        static void Main()
        {
            Stream Input = Console.OpenStandardInput();
            Stream Output = Console.OpenStandardOutput();
            cProtocolFund_5566 Protocol = new cProtocolFund_5566();
            byte[] Buffer = new byte[256];
            int Count;
            while ((Count = Input.Read(Buffer, 0, Buffer.Length)) > 0)
            {
                ArrayList Rest = new ArrayList();
                for (int i = 0; i < Count; i++) Rest.Add(Buffer[i]);
                ArrayList Request = new ArrayList();
                while (Rest.Count > 0 && Protocol.Decode(Rest, ref Request, out Rest))
                {
                    byte[] Reply = Answer((byte[])Request.ToArray(typeof(byte)));
                    Request.Clear();
                    if (Reply == null) continue;
                    ArrayList Coded = new ArrayList(), None;
                    Protocol.Encode(new ArrayList(Reply), ref Coded, out None);
                    Output.Write((byte[])Coded.ToArray(typeof(byte)), 0, Coded.Count);
                    Output.Flush();
                }
            }
        }
    }
}
