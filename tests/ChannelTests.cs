/*
 * Runs the channel against a loopback Peer speaking protocol 5566, covering defaults, transaction
 * errors, connection, act and write sequencing modes, and an unreachable port. The static helpers
 * build channels and poll for results, and the other test classes reuse them.
 */
using System;
using System.Diagnostics;
using System.Threading;
using FenriLia.RTDevices;
using FenriLia.RTDevices.Channels;
using Xunit;

namespace PIC4052.Tests
{
    public class ChannelTests
    {
        internal static cthChannel Channel(Peer peer, cProtocolFund protocol = null)
        {
            return new cthChannel(new cHardwarePort_TCPClient("127.0.0.1", peer.Port), protocol ?? new cProtocolFund_5566());
        }

        /// <summary>
        /// Polls Read every 20 ms and returns the first message, or null once the time is up with
        /// nothing read.
        /// </summary>
        internal static cMessage ReadWithin(cthChannel channel, int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            cMessage message;
            while ((message = channel.Read()) == null && clock.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(20);
            return message;
        }

        internal static bool Until(Func<bool> condition, int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.ElapsedMilliseconds < milliseconds)
                Thread.Sleep(20);
            // The condition is evaluated once more after the loop, so a condition that turns true
            // right at the deadline still counts as met.
            return condition();
        }

        [Fact]
        public void Defaults_IdleChannelStaysUp_AndExchangesOneFramePerMessage()
        {
            // Each reply echoes the request's first byte, so the reply read can be matched to its
            // request.
            using (var peer = new Peer(body => new byte[] { 0x03, 0x16, body[0] }))
            {
                var channel = Channel(peer);
                Assert.True(channel.Launch());
                Thread.Sleep(400);
                Assert.True(channel.IsWorking);
                Assert.True(channel.IsOpen);

                channel.Write(new cMessage(new byte[] { 1, 2, 3 }));
                var reply = ReadWithin(channel, 3000);
                channel.Stop();

                Assert.NotNull(reply);
                Assert.Equal(new byte[] { 0x03, 0x16, 1 }, reply.ToByteArray());
                // Raw holds every byte the peer received, so this checks that exactly one encoded
                // frame went out for the one message.
                Assert.Equal(new byte[] { 0x05, 0x05, 0x83, 0x80, 1, 2, 3, 0xF7, 0xFD, 0x06, 0x06 }, peer.Raw.ToArray());
                Assert.False(channel.IsOpen);
            }
        }

        [Fact]
        public void TransactionWithoutReply_SetsTransactionErrorOnce()
        {
            using (var peer = new Peer(body => null))
            {
                var channel = Channel(peer);
                // The peer never answers, so this 300 ms read timeout ends the transaction well
                // inside the 1000 ms wait.
                channel.Timeout_read = TimeSpan.FromMilliseconds(300);
                channel.Launch();
                channel.Write(new cMessage(new byte[] { 3 }));
                Thread.Sleep(1000);
                channel.Stop();

                // The first read is expected to report the error and the second None, so reading
                // Error clears it.
                Assert.Equal(cthChannel.eErrors.Transaction_Error, channel.Error);
                Assert.Equal(cthChannel.eErrors.None, channel.Error);
            }
        }

        [Fact]
        public void Accidental_OpensAndClosesThePortEachStep_AndStillExchanges()
        {
            using (var peer = new Peer(body => body))
            {
                var channel = Channel(peer);
                channel.Connection = cthChannel.eTypesConnection.Accidental;
                channel.Launch();
                channel.Write(new cMessage(new byte[] { 9, 8 }));
                var reply = ReadWithin(channel, 3000);
                Thread.Sleep(300);
                channel.Stop();

                Assert.Equal(new byte[] { 9, 8 }, reply.ToByteArray());
                // Accidental mode is expected to reopen the port on each step, so the peer counts
                // more than two connections.
                Assert.True(peer.Connections > 2);
            }
        }

        [Fact]
        public void ReadThenWrite_WritesQueuedMessageOnlyAfterSomethingWasRead()
        {
            using (var peer = new Peer(body => null))
            {
                var channel = Channel(peer);
                channel.ActSequence = cthChannel.eTypesActSequence.ReadThenWrite;
                channel.Launch();
                channel.Write(new cMessage(new byte[] { 4 }));
                Thread.Sleep(500);
                // In ReadThenWrite the queued message is expected to stay unsent until something
                // has been read.
                Assert.Empty(peer.Bodies);

                // This unasked frame is the read that releases the queued message.
                peer.Push(Peer.Frame(0x21));
                Assert.True(Until(() => peer.Bodies.Count == 1, 3000));
                var pushed = ReadWithin(channel, 1000);
                channel.Stop();

                Assert.Equal(new byte[] { 4 }, peer.Bodies[0]);
                Assert.Equal(new byte[] { 0x21 }, pushed.ToByteArray());
            }
        }

        [Fact]
        public void WriteSequence_AllAvailAtOnceSendsTheWholeQueueInOneStep_OneByOneOnlyOne()
        {
            foreach (var sequence in new[] { cthChannel.eTypesWriteSequence.AllAvailAtOnce, cthChannel.eTypesWriteSequence.OneByOne })
                using (var peer = new Peer(body => null))
                {
                    var channel = Channel(peer);
                    channel.WriteSeq = sequence;
                    // With no replies and a 3000 ms read timeout, no transaction ends during the
                    // 1000 ms wait, so only the first step's writes count: three for
                    // AllAvailAtOnce, one for OneByOne.
                    channel.Timeout_read = TimeSpan.FromMilliseconds(3000);
                    for (byte i = 1; i <= 3; i++)
                        channel.Write(new cMessage(new byte[] { i }));
                    channel.Launch();
                    Thread.Sleep(1000);
                    int count = peer.Bodies.Count;
                    channel.Stop();

                    Assert.Equal(sequence == cthChannel.eTypesWriteSequence.OneByOne ? 1 : 3, count);
                }
        }

        [Fact]
        public void Permanent_PortThatCannotOpen_LeavesChannelClosed()
        {
            // Disposing the peer stops its listener, so the channel gets a loopback port where
            // nothing accepts connections.
            var peer = new Peer(body => null);
            var channel = Channel(peer);
            peer.Dispose();

            channel.Launch();
            Thread.Sleep(200);

            Assert.False(channel.IsOpen);
            channel.Stop();
        }
    }
}
