/*
 * Tests the Empatica client against a fake line-based server that runs on a background thread over
 * loopback. The server records every command the client sends and answers each one with "R <first
 * word> OK". The exception is device_discover_list: its first answer is unparsable, and later
 * answers list two devices. The client is started before anything listens, so it has to retry.
 * Once it is subscribed, the test writes data lines, including one split across two writes, and
 * checks the raised events under a German default culture. The server then cuts the connection,
 * and the client is expected to log it and reconnect when started again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
            // Binding port 0 lets the system pick a free port; the probe is stopped at once so the
            // real listener can take that port later.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new TcpListener(IPAddress.Loopback, port); // not listening yet when the client starts
            var commands = new List<string>();
            StreamWriter toClient = null;
            TcpClient current = null;
            // Each accepted connection replaces toClient and current, so the main thread always
            // writes to, and later shuts down, the newest connection.
            var server = new Thread(() =>
            {
                // Cleared after the first device_discover_list has been answered, so only the
                // first discovery reply is unparsable: first "R device_discover_list x", then the
                // two-device list.
                bool malformed = true;
                try
                {
                    while (true)
                    {
                        // The connection is disposed when the inner loop ends, and the accept loop
                        // then waits for the client's next connection.
                        using var connection = current = listener.AcceptTcpClient();
                        var reader = new StreamReader(connection.GetStream());
                        toClient = new StreamWriter(connection.GetStream()) { AutoFlush = true };
                        try
                        {
                            for (string line; (line = reader.ReadLine()) != null;)
                            {
                                lock (commands) commands.Add(line);
                                // Data streamed before the first subscription's response, in a read of its own.
                                if (line == "device_subscribe acc ON" && commands.Count(c => c == line) == 1)
                                {
                                    // The count is 1 only for the first connection's acc
                                    // subscription, because the line was just added, so this
                                    // sample ("gsr 0.5 0.75") is received once even though the
                                    // client subscribes twice.
                                    toClient.WriteLine("E4_Gsr 0.5 0.75");
                                    Thread.Sleep(100);
                                }
                                // The first device count is malformed: the client reports it and connects again.
                                toClient.WriteLine(line != "device_discover_list" ? "R " + line.Split(' ')[0] + " OK"
                                    : malformed ? "R device_discover_list x"
                                    : "R device_discover_list 2 | 7a3166 Empatica_E4 not_allowed | 9ff167 Empatica_E4 allowed");
                                // Cleared only by a device_discover_list line, so every later
                                // discovery receives the valid list.
                                malformed &= line != "device_discover_list";
                            }
                        }
                        catch (IOException) { } // the client closed its socket
                    }
                }
                catch (Exception e) when (e is SocketException || e is InvalidOperationException) { } // the listener is stopped
            }) { IsBackground = true };

            // The client only stores the address here; nothing is connected until StartClient.
            var client = new EmpaticaWatchClient("127.0.0.1", port);
            var received = new List<string>();
            var errors = new List<Exception>();
            // Formats with the invariant culture so the strings compare with dots, e.g. "72.5"
            // rather than "72,5", even under the de-DE default.
            void Add(FormattableString s) { lock (received) received.Add(FormattableString.Invariant(s)); }
            client.OnAccDataReceived += (t, x, y, z) => Add($"acc {t} {x} {y} {z}");
            client.OnGsrDataReceived += (t, v) => Add($"gsr {t} {v}");
            client.OnHrDataReceived += (t, v) => Add($"hr {t} {v}");
            client.OnExceptionOccured += e => { lock (errors) errors.Add(e); };
            // Counts the commands that start with the given prefix, under the same lock the server
            // thread uses when it appends.
            int Sent(string command) { lock (commands) return commands.Count(c => c.StartsWith(command)); }
            // The server writes numbers with a dot whatever the culture of the program.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            // Nothing listens on the port yet, so the client's first attempts fail.
            client.StartClient();
            try
            {
                // Gives the client 300 ms of failed connection attempts before the listener opens.
                Thread.Sleep(300);
                listener.Start();
                server.Start();
                // The connect sequence ends with three subscriptions (acc, gsr, ibi), so three or
                // more means the first connection is fully set up.
                Assert.True(SpinWait.SpinUntil(() => Sent("device_subscribe") >= 3, 10000));
                Thread.Sleep(300); // the client counts itself streaming only after its last subscription
                // A line split across two reads.
                toClient.Write(string.Join(Environment.NewLine, "E4_Acc 1.5 10 -20 30", "E4_Gsr 2.5 0."));
                // The pause keeps the two writes apart, so the client must join "E4_Gsr 2.5 0."
                // with "25" to get 0.25.
                Thread.Sleep(100);
                // The Bvp and Ibi lines add nothing to received, whose expected contents are fixed
                // by the final assert.
                toClient.Write(string.Join(Environment.NewLine, "25", "E4_Bvp 3.5 7", "E4_Hr 4.5 72.5", "E4_Ibi 4.5 0.8", ""));
                // Four events in all: the early gsr sample, plus acc, gsr and hr from the two
                // writes.
                Assert.True(SpinWait.SpinUntil(() => { lock (received) return received.Count >= 4; }, 5000));
                Thread.Sleep(100); // room for a wrong extra event

                // The server closes the connection: the client stops and says so; started again, it connects again.
                current.Client.Shutdown(SocketShutdown.Both);
                // env.Log is read under its lock while the client writes to it from its own
                // thread.
                Assert.True(SpinWait.SpinUntil(() => { lock (env.Log) return env.Log.Any(l => l.Contains("Empatica server has unexpectedly exited")); }, 5000));
                // StartClient is called on every poll until the second connection has sent its
                // three subscriptions, six in total.
                Assert.True(SpinWait.SpinUntil(() => { client.StartClient(); return Sent("device_subscribe") >= 6; }, 10000));
                Thread.Sleep(300);
            }
            finally
            {
                // Resets the default culture so later tests run with the default.
                CultureInfo.DefaultThreadCurrentCulture = null;
                // The stop sends device_disconnect, the last expected command.
                client.StopClient();
                listener.Stop();
            }
            // Stopping the listener makes AcceptTcpClient throw, and the catch lets the server
            // thread end.
            Assert.True(server.Join(5000));

            // The client connects only to 9ff167, the device listed as allowed, not 7a3166, which
            // is listed as not_allowed.
            string[] connect = { "device_discover_list", "device_connect_btle 9ff167", "device_connect 9ff167",
                "device_subscribe acc ON", "device_subscribe gsr ON", "device_subscribe ibi ON" };
            // The order is: one extra discovery caused by the malformed reply, the first connect
            // sequence, the second one after restart, then the disconnect.
            Assert.Equal(connect.Prepend("device_discover_list").Concat(connect).Append("device_disconnect"), commands);
            Assert.Equal(new[] { "gsr 0.5 0.75", "acc 1.5 10 -20 30", "gsr 2.5 0.25", "hr 4.5 72.5" }, received);
            // Only the unparsable device count is reported through OnExceptionOccured as a
            // FormatException.
            Assert.Single(errors.OfType<FormatException>());
        }
    }
}
