using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CYTATOR.Syverio.Devices.Empatica;
using Xunit;

namespace SyverioLive.Tests
{
    public class EmpaticaWatchClientTests
    {
        [Fact]
        public void ClientSubscribesOnlyToListenedStreamsAndRaisesTheirParsedValues()
        {
            using var env = new TestEnv();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var commands = new List<string>();
            StreamWriter toClient = null;
            var server = new Thread(() =>
            {
                bool malformed = true;
                try
                {
                    while (true)
                    {
                        using var connection = listener.AcceptTcpClient();
                        var reader = new StreamReader(connection.GetStream());
                        toClient = new StreamWriter(connection.GetStream()) { AutoFlush = true };
                        try
                        {
                            for (string line; (line = reader.ReadLine()) != null;)
                            {
                                lock (commands) commands.Add(line);
                                // The first device count is malformed: the client reports it and connects again.
                                toClient.WriteLine(line != "device_discover_list" ? "R " + line.Split(' ')[0] + " OK"
                                    : malformed ? "R device_discover_list x"
                                    : "R device_discover_list 2 | 7a3166 Empatica_E4 not_allowed | 9ff167 Empatica_E4 allowed");
                                malformed &= line != "device_discover_list";
                            }
                        }
                        catch (IOException) { } // the client closed its socket
                    }
                }
                catch (Exception e) when (e is SocketException || e is InvalidOperationException) { } // the listener is stopped
            }) { IsBackground = true };
            server.Start();

            var client = new EmpaticaWatchClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            var received = new List<string>();
            var errors = new List<Exception>();
            void Add(string s) { lock (received) received.Add(s); }
            client.OnAccDataReceived += (t, x, y, z) => Add($"acc {t} {x} {y} {z}");
            client.OnGsrDataReceived += (t, v) => Add($"gsr {t} {v}");
            client.OnHrDataReceived += (t, v) => Add($"hr {t} {v}");
            client.OnExceptionOccured += e => { lock (errors) errors.Add(e); };
            client.StartClient();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => { lock (commands) return commands.Count(c => c.StartsWith("device_subscribe")) >= 3; }, 10000));
                Thread.Sleep(300); // the client counts itself streaming only after its last subscription
                toClient.Write(string.Join(Environment.NewLine, "E4_Acc 1.5 10 -20 30", "E4_Gsr 2.5 0.25", "E4_Bvp 3.5 7", "E4_Hr 4.5 72.5", "E4_Ibi 4.5 0.8", ""));
                Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Count >= 3; }, 5000));
                Thread.Sleep(100); // room for a wrong extra event
            }
            finally
            {
                client.StopClient();
                listener.Stop();
            }
            Assert.True(server.Join(5000));

            Assert.Equal(new[]
            {
                "device_discover_list", "device_discover_list", "device_connect_btle 9ff167", "device_connect 9ff167",
                "device_subscribe acc ON", "device_subscribe gsr ON", "device_subscribe ibi ON", "device_disconnect",
            }, commands);
            Assert.Equal(new[] { "acc 1.5 10 -20 30", "gsr 2.5 0.25", "hr 4.5 72.5" }, received);
            Assert.Single(errors.OfType<FormatException>());
        }
    }
}
