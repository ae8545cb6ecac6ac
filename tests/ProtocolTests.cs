/*
 * Checks protocol 5566 encoding and decoding through the Decode helper, which turns byte arrays
 * into the ArrayLists the protocol uses and back again. Cases cover escaping, long bodies, frames
 * split over calls, a corrupted frame, several frames in one buffer, the base pass-through
 * protocol and the byte protocol inside a channel.
 */
using System.Collections;
using System.Linq;
using FenriLia.RTDevices;
using FenriLia.RTDevices.Channels;
using Xunit;

namespace PIC4052.Tests
{
    public class ProtocolTests
    {
        static byte[] Bytes(ArrayList list) { return (byte[])list.ToArray(typeof(byte)); }

        static bool Decode(cProtocolFund protocol, byte[] input, out byte[] output, out byte[] rest)
        {
            ArrayList decoded = new ArrayList(), remainder;
            bool result = protocol.Decode(new ArrayList(input), ref decoded, out remainder);
            output = Bytes(decoded);
            rest = Bytes(remainder);
            return result;
        }

        [Fact]
        public void P5566_EncodeThenDecode_GivesBackTheBody_EscapedAndLong()
        {
            var escaped = new byte[] { 0x00, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0xFF };
            var frame = Peer.Frame(escaped);
            // Between the first four and last four frame bytes no value from 0x05 to 0x0B may
            // remain, so every such body byte must have been escaped.
            Assert.DoesNotContain(frame.Skip(4).Take(frame.Length - 8), b => b >= 0x05 && b <= 0x0B);
            foreach (var body in new[] { escaped, Enumerable.Repeat((byte)0xFF, 100).ToArray() })
            {
                byte[] output, rest;
                Assert.True(Decode(new cProtocolFund_5566(), Peer.Frame(body), out output, out rest));
                Assert.Equal(body, output);
                Assert.Empty(rest);
            }
        }

        [Fact]
        public void P5566_FrameSplitAcrossTwoCalls_Decodes()
        {
            var protocol = new cProtocolFund_5566();
            var frame = Peer.Frame(1, 0x06, 3);
            byte[] output, rest;
            // The first five bytes alone are expected to give false and no output; the same object
            // then completes the frame from the remaining bytes, so partial input is held inside
            // the protocol.
            Assert.False(Decode(protocol, frame.Take(5).ToArray(), out output, out rest));
            Assert.Empty(output);
            Assert.True(Decode(protocol, frame.Skip(5).ToArray(), out output, out rest));
            Assert.Equal(new byte[] { 1, 0x06, 3 }, output);
        }

        [Fact]
        public void P5566_BadChecksumDropsFrame_NextGoodFrameDecodes()
        {
            var protocol = new cProtocolFund_5566();
            var bad = Peer.Frame(1, 2, 3);
            // Flipping the lowest bit of the fourth byte from the end breaks the frame; the good
            // frame after it must still decode through the same object.
            bad[bad.Length - 4] ^= 0x01;
            byte[] output, rest;
            Assert.False(Decode(protocol, bad, out output, out rest));
            Assert.Empty(output);
            Assert.True(Decode(protocol, Peer.Frame(4, 5), out output, out rest));
            Assert.Equal(new byte[] { 4, 5 }, output);
        }

        [Fact]
        public void P5566_TwoFramesInOneBuffer_ComeOutOnePerCall()
        {
            var protocol = new cProtocolFund_5566();
            var second = Peer.Frame(9);
            byte[] output, rest;
            Assert.True(Decode(protocol, Peer.Frame(1, 2).Concat(second).ToArray(), out output, out rest));
            Assert.Equal(new byte[] { 1, 2 }, output);
            // Only the first body comes out, and rest holds the second frame byte for byte for the
            // next call.
            Assert.Equal(second, rest);
            Assert.True(Decode(protocol, rest, out output, out rest));
            Assert.Equal(new byte[] { 9 }, output);
            Assert.Empty(rest);
        }

        [Fact]
        public void BaseProtocol_PassesBytesThroughUnchanged()
        {
            byte[] output, rest;
            // The base protocol returns its input unchanged, zero included.
            Assert.True(Decode(new cProtocolFund(), new byte[] { 5, 6, 0 }, out output, out rest));
            Assert.Equal(new byte[] { 5, 6, 0 }, output);
            Assert.Empty(rest);
        }

        [Fact]
        public void ByteProtocol_InChannel_GivesOneMessagePerReceivedByte()
        {
            using (var peer = new Peer(body => null))
            {
                var channel = ChannelTests.Channel(peer, new cProtocolFund_Byte());
                channel.ActLogic = cthChannel.eTypesActLogic.Independent;
                channel.Launch();
                channel.Write(new cMessage(new byte[] { 1, 2, 3 }));
                // The byte protocol adds no framing, so the three written bytes arrive as exactly
                // three raw bytes.
                Assert.True(ChannelTests.Until(() => peer.Raw.Count == 3, 3000));
                peer.Push(7, 8, 9);
                // Each pushed byte is expected to come out of Read as its own one-byte message.
                var messages = new[] { 0, 1, 2 }.Select(i => ChannelTests.ReadWithin(channel, 3000)).ToArray();
                channel.Stop();

                Assert.Equal(new byte[] { 1, 2, 3 }, peer.Raw.ToArray());
                Assert.Equal(new[] { "7", "8", "9" }, messages.Select(m => string.Join(",", m.ToByteArray())).ToArray());
            }
        }
    }
}
