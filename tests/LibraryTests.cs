/*
 * Tests the library's base classes directly: ID assignment on cObject, test-mode logging, and the
 * queues of the transmitter, parser and message transmitter. Each Loop class gives its base a
 * background step that moves everything written straight to the read queue, so Read should return
 * exactly what Write put in, in order.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using FenriLia.RTDevices;
using FenriLia.RTDevices.Channels;
using Xunit;

namespace PIC4052.Tests
{
    /// <summary>A caller's transmitter whose step moves what was written to the read queue.</summary>
    class LoopTransmitter : cTransmitter
    {
        /// <summary>
        /// Locks the write queue and then the read queue, the same order as in the two other Loop
        /// classes, and moves every queued item in one step.
        /// </summary>
        protected override void BackThreadStep() { lock (qToWrite) lock (qToRead) while (qToWrite.Count > 0) qToRead.Enqueue(qToWrite.Dequeue()); }
        public bool Start() { return LaunchThread(); }
        public void End() { StopThread(); }
    }

    /// <summary>A caller's message parser whose step moves what was written to the read queue.</summary>
    class LoopParser : cMessageParser
    {
        protected override void BackThreadStep() { lock (qToWrite) lock (qToRead) while (qToWrite.Count > 0) qToRead.Enqueue(qToWrite.Dequeue()); }
        public bool Start() { return LaunchThread(); }
        public void End() { StopThread(); }
    }

    /// <summary>A caller's message transmitter whose step moves what was written to the read queue.</summary>
    class LoopMessageTransmitter : cMessageTransmitter
    {
        protected override void BackThreadStep() { lock (qToWrite) lock (qToRead) while (qToWrite.Count > 0) qToRead.Enqueue(qToWrite.Dequeue()); }
        public bool Start() { return LaunchThread(); }
        public void End() { StopThread(); }
    }

    public class LibraryTests
    {
        [Fact]
        public void Object_IdIsAssignedOnce()
        {
            var obj = new cObject();
            obj.ID = 5;
            Assert.Equal(5, obj.ID);
            // A second assignment throws, and an ID given to the constructor already counts as
            // assigned.
            Assert.Throws<FenriLiaException>(() => obj.ID = 6);
            Assert.Throws<FenriLiaException>(() => new cObject(1).ID = 2);
        }

        [Fact]
        public void LoggedObject_LogsToConsoleAndWriterOnlyWithFlagsOn()
        {
            var port = new cHardwarePort_TCPClient();
            var stream = new MemoryStream();
            var console = new StringWriter();
            var saved = Console.Out;
            // Console output goes to a StringWriter until the finally block restores it, even if
            // Init throws.
            Console.SetOut(console);
            try
            {
                port.swTest = new StreamWriter(stream) { AutoFlush = true };
                port.TestMode_File = port.TestMode_Console = true;
                port.Init("127.0.0.1", "1");
                // With both flags off, the second Init must log nothing, so each log holds a
                // single line.
                port.TestMode_File = port.TestMode_Console = false;
                port.Init("127.0.0.1", "2");
            }
            finally { Console.SetOut(saved); }

            // Trim drops the final newline, so Split yields exactly the logged lines.
            foreach (var log in new[] { Encoding.UTF8.GetString(stream.ToArray()), console.ToString() })
                Assert.EndsWith(";TCP Client:; Инициаллизация порта закончена", Assert.Single(log.Trim().Split('\n')));
        }

        [Fact]
        public void TransmitterAndParser_ReadGivesBackWhatWasWritten_EmptyGivesNull()
        {
            var transmitter = new LoopTransmitter();
            var parser = new LoopParser();
            Assert.True(transmitter.Start());
            Assert.True(parser.Start());
            Assert.Null(transmitter.Read());
            Assert.Null(parser.Read());

            transmitter.Write(new ArrayList { (byte)1, (byte)2 });
            parser.Write(new cMessage(new byte[] { 3, 4 }));
            ArrayList list = null;
            cMessage message = null;
            // Read dequeues, so the ?? keeps each value once read and later null reads cannot
            // overwrite it.
            Assert.True(ChannelTests.Until(() => (list = list ?? transmitter.Read()) != null && (message = message ?? parser.Read()) != null, 2000));
            transmitter.End();
            parser.End();

            Assert.Equal(new ArrayList { (byte)1, (byte)2 }, list);
            Assert.Equal(new byte[] { 3, 4 }, message.ToByteArray());
            Assert.Null(transmitter.Read());
        }

        [Fact]
        public void Queues_CallerWritesAndReadsWhileTheStepMovesMessages_NothingIsLost()
        {
            const int count = 200000;
            // A zero SleepDuration lets the steps run back to back while a second thread writes
            // and this one reads.
            var transmitter = new LoopTransmitter { SleepDuration = TimeSpan.Zero };
            var messages = new LoopMessageTransmitter { SleepDuration = TimeSpan.Zero };
            var sent = new cMessage[count];
            // The byte body wraps, so i = 256 gives body 0; Assert.Same below therefore compares
            // references, not contents.
            for (int i = 0; i < count; i++) sent[i] = new cMessage(new byte[] { (byte)i });
            Assert.True(transmitter.Start());
            Assert.True(messages.Start());

            // Plain ints go into the lists, so list[0] can be compared with the running count
            // lists.
            var writer = new Thread(() => { for (int i = 0; i < count; i++) { transmitter.Write(new ArrayList { i }); messages.Write(sent[i]); } });
            writer.Start();
            int lists = 0, read = 0;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // The loop ends when both counts reach 200000 or after 20 s; the asserts below then
            // catch any loss.
            while ((lists < count || read < count) && clock.ElapsedMilliseconds < 20000)
            {
                ArrayList list = transmitter.Read();
                // Each list must carry the next expected number, which checks both the order and
                // that none was skipped.
                if (list != null) Assert.Equal(lists++, list[0]);
                cMessage message = messages.Read();
                if (message != null) Assert.Same(sent[read++], message);
            }
            writer.Join();
            transmitter.End();
            messages.End();

            Assert.Equal(count, lists);
            Assert.Equal(count, read);
        }
    }
}
