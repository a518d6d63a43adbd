using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Program.Tests.Stack
{
    /// <summary>
    /// A board on 127.0.0.1 for the tests: it answers the discovery datagram on UDP 2362 and the
    /// board's text protocol on TCP 2101. A setter ("*PARA:GAIN 2") is stored and confirmed with
    /// ACK, a query ("*PARA:GAIN?") answers the stored text. Files are kept by name as the blocks
    /// written ('#', digit count, length, timestamp, data); a measurement answers a timestamped
    /// block of counts made by Measure from its arguments.
    /// </summary>
    public sealed class JetiBoardPeer : IDisposable
    {
        private const byte Ack = 0x06;
        private const byte Bell = 0x07;
        private const byte Nak = 0x15;

        private readonly UdpClient _discovery = new UdpClient();
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 2101);
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public ConcurrentQueue<string> Received { get; } = new ConcurrentQueue<string>();
        public ConcurrentDictionary<string, string> Values { get; } = new ConcurrentDictionary<string, string>();
        public ConcurrentDictionary<string, byte[]> Files { get; } = new ConcurrentDictionary<string, byte[]>();
        public Func<string[], ushort[]> Measure { get; set; } = args => new ushort[0];

        /// <summary>
        /// Forgets what was received, stored and measured.
        /// </summary>
        public void Reset()
        {
            while (Received.TryDequeue(out string _)) { }
            Values.Clear();
            Files.Clear();
            Measure = args => new ushort[0];
        }

        public JetiBoardPeer()
        {
            _discovery.Client.Bind(new IPEndPoint(IPAddress.Loopback, 2362));
            // The port may still wait out the connections of an earlier run.
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            Task.Run(AnswerDiscoveryAsync);
            Task.Run(AcceptAsync);
        }

        private async Task AnswerDiscoveryAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                UdpReceiveResult datagram;
                try { datagram = await _discovery.ReceiveAsync(); }
                catch (Exception) { return; }
                string text = Encoding.ASCII.GetString(datagram.Buffer);
                Received.Enqueue("UDP " + text);
                if (text == "JETI")
                {
                    byte[] reply = Encoding.ASCII.GetBytes("JETI peer");
                    await _discovery.SendAsync(reply, reply.Length, datagram.RemoteEndPoint);
                }
            }
        }

        private async Task AcceptAsync()
        {
            while (!_stop.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                lock (_clients) { _clients.Add(client); }
                _ = Task.Run(() => Serve(client.GetStream()));
            }
        }

        private void Serve(NetworkStream stream)
        {
            var line = new StringBuilder();
            try
            {
                int read;
                while ((read = stream.ReadByte()) >= 0)
                {
                    if (read != '\r')
                    {
                        line.Append((char)read);
                        continue;
                    }
                    string command = line.ToString();
                    line.Clear();
                    Received.Enqueue(command);
                    byte[] reply = Answer(command, stream);
                    stream.Write(reply, 0, reply.Length);
                }
            }
            catch (Exception) { }
        }

        private byte[] Answer(string command, Stream stream)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return new byte[0];
            }

            if (words[0] == "*MMEM:DATA?")
            {
                return Files.TryGetValue(words[1], out byte[] file) ? file : new[] { Nak };
            }
            if (words[0] == "*MMEM:DATA")
            {
                var payload = new byte[int.Parse(words[2])];
                for (int got = 0; got < payload.Length;)
                {
                    got += stream.Read(payload, got, payload.Length - got);
                }
                Files[words[1]] = payload;
                return new[] { Ack };
            }
            if (words[0] == "*MEAS:LIGHT")
            {
                return CountsBlock(Measure(words.Skip(1).ToArray()));
            }
            if (Values.TryGetValue(command.TrimEnd('?'), out string value) && (command.EndsWith("?") || words.Length == 1))
            {
                return Encoding.ASCII.GetBytes(value + "\r");
            }
            if (command.EndsWith("?"))
            {
                return Encoding.ASCII.GetBytes("\r");
            }
            Values[words[0]] = string.Join(" ", words.Skip(1));
            return new[] { Ack };
        }

        /// <summary>
        /// ACK, BEL, the 16-bit length of timestamp and data, an 8-byte timestamp, the counts.
        /// </summary>
        private static byte[] CountsBlock(ushort[] counts)
        {
            byte[] data = counts.SelectMany(BitConverter.GetBytes).ToArray();
            return new[] { Ack, Bell }
                .Concat(BitConverter.GetBytes((ushort)(8 + data.Length)))
                .Concat(BitConverter.GetBytes(1000UL))
                .Concat(data).ToArray();
        }

        public void Dispose()
        {
            _stop.Cancel();
            _discovery.Close();
            _listener.Stop();
            lock (_clients)
            {
                foreach (var client in _clients)
                {
                    client.Close();
                }
            }
        }
    }
}
