/*
 * Decodes one byte per call: the first input byte goes to the output and the rest comes back as
 * the remainder. The input must not be empty, which ReadStep's loop ensures.
 */
using System.Collections;
using System.Net.Sockets;

namespace FenriLia.RTDevices.Channels
{
    public class cProtocolFund_Byte : cProtocolFund
    {
        public override bool Decode(ArrayList INBuffer, ref ArrayList OUTBuffer, out ArrayList Remainder)
        {
            Remainder = new ArrayList();
            Remainder.AddRange(INBuffer);
            byte act = (byte)INBuffer.ToArray()[0];
            OUTBuffer.Add(act);
            Remainder.Remove(act);
            return true;
        }
    }
}
