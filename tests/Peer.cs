/*
 * Listens on a loopback port, accepts one connection at a time, and decodes what arrives with a
 * 5566 protocol object kept for that connection. Raw and Bodies record received bytes and decoded
 * bodies for the tests, and Push sends bytes on the latest accepted socket. Dispose stops the
 * listener and closes the socket, which ends the serving thread through the caught exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FenriLia.RTDevices.Channels;

namespace PIC4052.Tests
{
    /// <summary>
    /// TCP peer on 127.0.0.1 for channel tests: decodes each 5566 frame it receives and answers
    /// with the 5566 frame of Answer(body), or stays silent where Answer gives null.
    /// </summary>
    public class Peer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which Port reads back from LocalEndpoint.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Func<byte[], byte[]> Answer;
        public readonly List<byte> Raw = new List<byte>();
        public readonly List<byte[]> Bodies = new List<byte[]>();
        public int Connections;
        Socket client;

        public Peer(Func<byte[], byte[]> answer)
        {
            Answer = answer;
            listener.Start();
            // A background thread does not keep the test process alive if Dispose is never called.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port.ToString(); } }

        public static byte[] Frame(params byte[] body)
        {
            ArrayList coded = new ArrayList(), rest;
            // The protocol encodes the whole body into one frame; the rest output is not used.
            new cProtocolFund_5566().Encode(new ArrayList(body), ref coded, out rest);
            return (byte[])coded.ToArray(typeof(byte));
        }

        /// <summary>Sends bytes unasked to the connected channel.</summary>
        public void Push(params byte[] bytes)
        {
            client.Send(bytes);
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    client = listener.AcceptSocket();
                    Interlocked.Increment(ref Connections);
                    // A new protocol object per connection, so bytes of a partial frame are kept
                    // only between reads of the same connection.
                    var protocol = new cProtocolFund_5566();
                    var buffer = new byte[4096];
                    int n;
                    // Receive returns 0 once the channel closes its side, which ends this
                    // connection.
                    while ((n = client.Receive(buffer)) > 0)
                    {
                        var rest = new ArrayList();
                        for (int i = 0; i < n; i++) rest.Add(buffer[i]);
                        lock (Raw) Raw.AddRange(new ArraySegment<byte>(buffer, 0, n));
                        while (rest.Count > 0)
                        {
                            var body = new ArrayList();
                            if (!protocol.Decode(rest, ref body, out rest)) continue;
                            var bytes = (byte[])body.ToArray(typeof(byte));
                            lock (Bodies) Bodies.Add(bytes);
                            var reply = Answer(bytes);
                            if (reply != null) client.Send(Frame(reply));
                        }
                    }
                    client.Close();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            listener.Stop();
            if (client != null) client.Close();
        }
    }
}
