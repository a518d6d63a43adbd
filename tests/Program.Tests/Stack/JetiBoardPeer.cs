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
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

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
        /// How many TCP connections were accepted so far.
        /// </summary>
        public int Accepted { get { lock (_clients) { return _clients.Count; } } }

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

        /// <summary>
        /// Makes this a spectrometer board CCT10-0042 on 127.0.0.1 with 2048 pixels, the factory
        /// wavelength axis 400 + 0.25 * pixel and an amplitude correction of 2 on every pixel.
        /// </summary>
        public void MakeSpectrometerBoard()
        {
            foreach (var value in new[] {
                "*CONTR:CONNTYPE=2", "*PARA:SERN=4711", "*VERS=1.4.0", "*PARA:WRAN=2048", "*CONTR:TIMESTAMP=1000",
                "*PARA:SPNUM=cct10", "*PARA:DEVNUM=0042", "*PARA:ETH:DHCP=1", "*PARA:ETH:MACADDR=98-27-82-D0-90-00",
                "*PARA:ETH:IPADDR=127.0.0.1 1", "*PARA:ETH:GWADDR=127.0.0.1 1", "*PARA:ETH:SNMASK=255.0.0.0 1",
                "*PARA:TINT=10", "*PARA:AVER=1", "*PARA:GAIN=1", "*PARA:OFFS=0", "*PARA:TRSL=0", "*PARA:TROUTDEL=0",
                "*PARA:ADCR=16", "*MEAS:TEMPE=25.5", "*PARA:FIT0=400", "*PARA:FIT1=0.25", "*PARA:FIT2=0", "*PARA:FIT3=0", "*PARA:FIT4=0" })
            {
                var pair = value.Split('=');
                Values[pair[0]] = pair[1];
            }
            var amplitude = InstrumentCorrection.ConvertArrayToBinaryFiles(Enumerable.Repeat(2.0, 2048).ToArray(), null);
            for (int file = 0; file < amplitude.Length; file++)
            {
                Files[string.Format("ampcorrdata.{0:D2}", file)] = amplitude[file];
            }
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

        /// <summary>
        /// Closes every accepted connection gracefully, as a board does that ends its sessions.
        /// </summary>
        public void CloseConnections()
        {
            lock (_clients)
            {
                foreach (var client in _clients)
                {
                    client.Close();
                }
            }
        }

        public void Dispose()
        {
            _stop.Cancel();
            _discovery.Close();
            _listener.Stop();
            CloseConnections();
        }
    }
}
