using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace CYTATOR.Syverio.Devices.Empatica
{
    /// <summary>
    /// Provides the client for communicating with the Empatica BLE server.
    /// When an event comes from the Empatica server, the corresponding event is triggered.
    /// </summary>
    public class EmpaticaWatchClient
    {
        #region Fields

        // Client infos
        private readonly IPEndPoint remoteEndPoint;

        // Server response
        private string response;
        /// <summary>
        /// Set only by ProcessMessage from the latest "R" response, split on spaces; null until the
        /// first response after a reset.
        /// </summary>
        private string[] splitResponse;

        // Linked socket
        private Socket socket;

        // True if the watch is sending data
        private bool deviceStreaming;

        // Streaming event types
        private static readonly string[] streamingDataTypes = Enum.GetNames(typeof(StreamingDataType));

        /// <summary>
        /// Set by ConnectCallback when a connect completes, or by RequestStop to release the
        /// worker.
        /// </summary>
        private readonly ManualResetEvent ConnectDone = new ManualResetEvent(false);
        /// <summary>
        /// Set by SendCallback when a send completes, or by RequestStop before streaming.
        /// </summary>
        private readonly ManualResetEvent SendDone = new ManualResetEvent(false);
        /// <summary>
        /// Set when an "R" response is processed, or by RequestStop before streaming; SendMessage
        /// waits on it.
        /// </summary>
        private readonly ManualResetEvent ReceiveDone = new ManualResetEvent(false);
        /// <summary>
        /// Stays unset while streaming; only RequestStop sets it, and that lets StreamData return.
        /// </summary>
        private readonly ManualResetEvent StreamingDone = new ManualResetEvent(false);

        // Multithreading
        private Thread thread;
        /// <summary>
        /// Written by the caller thread and by socket callbacks, and read by the worker, hence
        /// volatile.
        /// </summary>
        private volatile bool running;

        // Wait time between two connection attempts
        private const int WAIT_TIME = 500;

        // Time delta for checks (updates)
        private const int DELTA_CHECK = 100;

        // Time before a timeout exception occurs
        private const int TIMEOUT = 100;

        // Maximum connection attempts before closing the client
        private const int CONNECTION_TRY_LIMIT = 20;

        #endregion

        #region Constants

        // Server answer
        private const string RESPONSE_INDICATOR = "R";

        // Empatica BLE server commands
        private const string DISCOVER_COMMAND = "device_discover_list";
        private const string CONNECT_BTLE_COMMAND = "device_connect_btle";
        private const string CONNECT_COMMAND = "device_connect";
        private const string SUBSCRIBE_COMMAND = "device_subscribe";

        #endregion

        /// <summary>
        /// When a non-exception message has been received and inserted in the client's answer list.
        /// The message is added in the corresponding answer field.
        /// </summary>
        public event System.Action<string> OnAnswerReceived;

        #region Events

        /// <summary>
        /// When an acceleration packet has been received by the client.
        /// </summary>
        public event System.Action<double, int, int, int> OnAccDataReceived;

        /// <summary>
        /// When a battery packet has been received by the client.
        /// </summary>
        public event System.Action<double, double> OnBatteryDataReceived;

        /// <summary>
        /// When a blood volume pulse packet has been received by the client.
        /// </summary>
        public event System.Action<double, double> OnBvpDataReceived;

        /// <summary>
        /// When a galvanic skin response packet has been received by the client.
        /// </summary>
        public event System.Action<double, double> OnGsrDataReceived;

        /// <summary>
        /// When an interbeat interval packet has been received by the client.
        /// </summary>
        public event System.Action<double, double> OnIbiDataReceived;

        /// <summary>
        /// When a heartrate packet has been received by the client.
        /// </summary>
        public event System.Action<double, double> OnHrDataReceived;
        
        /// <summary>
        /// When a tag packet has been received by the client.
        /// </summary>
        public event System.Action<double, double> OnTagDataReceived;
        
        /// <summary>
        /// When an temprature packet has been received by the client.
        /// </summary>
        public event System.Action<double, double> OnTemperatureDataReceived;

        /// <summary>
        /// When an exception message has been received and inserted in the client's exception list.
        /// The exception is added in the corresponding exception field.
        /// </summary>
        public event System.Action<Exception> OnExceptionOccured;

        #endregion

        /// <summary>
        /// Creates a new Empatica watch client from the given infos. Then runs the new client.
        /// </summary>
        /// <param name="serverAddress"> The address of the server. </param>
        /// <param name="serverPort"> The listening port. </param>
        /// <returns> The new client. </returns>
        public static EmpaticaWatchClient RunNewClient(string serverAddress, int serverPort)
        {
            // The constructor parses the address first, so a bad address throws before any thread
            // starts.
            EmpaticaWatchClient client = new EmpaticaWatchClient(serverAddress, serverPort);
            client.StartClient();
            return client;
        }
        
        /// <summary>
        /// Creates a new Empatica watch client from the given infos.
        /// </summary>
        /// <param name="serverAddress"> The address of the server. </param>
        /// <param name="serverPort"> The listening port. </param>
        public EmpaticaWatchClient(string serverAddress, int serverPort)
        {
            running = false;
            // Created here so StartClient and StopClient can query IsAlive before the first start;
            // StartClient replaces it.
            thread = new Thread(ClientWorker);

            ResetFields();

            // IPAddress.Parse accepts only a literal address, not a host name, and throws
            // FormatException otherwise.
            remoteEndPoint = new IPEndPoint(IPAddress.Parse(serverAddress), serverPort);
        }

        #region Client methods

        /// <summary>
        /// Reset client's fields.
        /// </summary>
        private void ResetFields()
        {
            response = string.Empty;
            splitResponse = null;
            
            deviceStreaming = false;
        }

        /// <summary>
        /// Close and stop the linked socket if needed.
        /// </summary>
        private void DisposeSocket()
        {
            if (socket != null)
            {
                socket.Close();
                socket = null;
            }
        }

        /// <summary>
        /// Starts the client in a thread if it's not already started.
        /// </summary>
        public void StartClient()
        {
            // Both checks are needed: running is cleared before the worker finishes its last loop,
            // so IsAlive prevents a second worker.
            if (!running && !thread.IsAlive)
            {
                // A thread runs only once: each start gets a new worker.
                thread = new Thread(ClientWorker);
                thread.Start();
            }
        }

        /// <summary>
        /// Stops the client thread if it's running.
        /// </summary>
        public void StopClient()
        {
            RequestStop();

            // Waits up to 1000 ms for the worker to leave its loop; only a worker still alive then
            // is aborted and its fields and socket reset here.
            if (thread.IsAlive && !thread.Join(1000))
            {
                try
                {
                    thread.Abort();
                }
                catch (ThreadAbortException)
                {
                    Debug.LogError("EmpaticaWatchClient : client thread has been aborted.");
                }
                finally
                {
                    ResetFields();
                    DisposeSocket();
                }
            }
        }

        /// <summary>
        /// Requests the client to stop.
        /// </summary>
        public void RequestStop()
        {
            // The disconnect is sent before running is cleared, because SendMessage sends nothing
            // once running is false. While streaming, its response arrives through the running
            // read chain.
            if (deviceStreaming)
            {
                SendMessage("device_disconnect");
            }
            else
            {
                // Before streaming, this releases a SendMessage that may be waiting, so the worker
                // can see the stop.
                SendDone.Set();
                ReceiveDone.Set();
            }
            running = false;

            // Releases the worker from a connect wait or from StreamData.
            ConnectDone.Set();
            StreamingDone.Set();
        }

        /// <summary>
        /// Method run in a thread which manages the client processing.
        /// </summary>
        private void ClientWorker()
        {
            // Counts consecutive connect timeouts; a successful connect resets it.
            int connectionTry = 0;
            running = true;
            while (running)
            {
                // Cleared on each pass, since RequestStop or a previous pass may have left them
                // set.
                ConnectDone.Reset();
                StreamingDone.Reset();

                try
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socket.BeginConnect(remoteEndPoint, new AsyncCallback(ConnectCallback), socket);
                    connectionTry++;

                    // Each attempt waits TIMEOUT (100 ms), then WAIT_TIME (500 ms) passes before
                    // the next, so 21 attempts span about 12.6 s before the client gives up.
                    if (!ConnectDone.WaitOne(TIMEOUT))
                    {
                        throw new TimeoutException("Empatica server connection timeout.");
                    }
                    connectionTry = 0;

                    ConnectWatch();
                    StreamData();
                }
                catch (TimeoutException)
                {
                    // Gives up on the 21st consecutive timeout, because the count must exceed
                    // CONNECTION_TRY_LIMIT (20).
                    if (connectionTry > CONNECTION_TRY_LIMIT)
                    {
                        Debug.LogWarning("EmpaticaWatchClient : unable to connect to the Empatica server. Please call StartClient() to try again to connect.");
                        RequestStop();
                    }
                    else
                    {
                        SleepCheck(WAIT_TIME);
                    }
                }
                catch (SocketException)
                {
                    // Treated as a lost server: this stops the client, so the loop ends.
                    HandleServerClosedException();
                }
                catch (Exception exception)
                {
                    // Any other failure, such as a malformed server reply, is reported, and the
                    // loop reconnects while running stays true.
                    OnExceptionOccured?.Invoke(exception);
                }
                finally
                {
                    // Runs on every exit from the pass, so each pass starts with a fresh socket
                    // and cleared state.
                    ResetFields();
                    DisposeSocket();
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous connect request to the remote server.
        /// </summary>
        /// <param name="asyncResult"> The status of an asynchronous operation. </param>
        private void ConnectCallback(IAsyncResult asyncResult)
        {
            try
            {
                // The worker may already have closed or cleared the socket after a timeout; those
                // cases are ignored below.
                socket.EndConnect(asyncResult);

                ConnectDone.Set();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (NullReferenceException)
            {
            }
            catch (SocketException)
            {
                // Refused, as when the server is not listening yet: the worker's connection timeout tries again.
            }
            catch (Exception exception)
            {
                OnExceptionOccured?.Invoke(exception);
            }
        }

        /// <summary>
        /// Insures a safe connection with the Empatica watch
        /// and initiates the receiving loop.
        /// </summary>
        private void ConnectWatch()
        {
            string deviceIdentifier = string.Empty;

            while (running)
            {
                // Discovery repeats every WAIT_TIME until a device is listed or the client stops.
                SendMessage(DISCOVER_COMMAND);

                if (splitResponse[0].Equals(RESPONSE_INDICATOR))
                {
                    int index = Array.IndexOf(splitResponse, DISCOVER_COMMAND);

                    // The token after the command is read as the device count. A non-numeric count
                    // or a missing token throws, and the worker reports it.
                    if (index >= 0 && int.Parse(splitResponse[index + 1]) > 0)
                    {
                        index = Array.IndexOf(splitResponse, "allowed");
                        if (index >= 0)
                        {
                            // Takes the token two places before the first "allowed", so only the
                            // first allowed device is used.
                            deviceIdentifier = splitResponse[index - 2];
                            break;
                        }
                    }
                }

                Debug.LogWarning("EmpaticaWatchClient : can't find any empatica device.");
                SleepCheck(WAIT_TIME);
            }
            // If the loop ended because running was cleared, deviceIdentifier is still empty, but
            // SendMessage then sends nothing.
            SendMessage(CONNECT_BTLE_COMMAND + " " + deviceIdentifier);
            // Waits 3000 ms between the two connect commands, ending early if the client stops.
            SleepCheck(3000);
            SendMessage(CONNECT_COMMAND + " " + deviceIdentifier);
        }

        /// <summary>
        /// Process a sleep time by checking periodically that client is up and running.
        /// </summary>
        /// <param name="milliseconds"> The number of milliseconds to wait. </param>
        private void SleepCheck(int milliseconds)
        {
            // Sleeps in DELTA_CHECK steps while at least one full step remains, then sleeps the
            // remainder, so a stop is noticed within 100 ms. For 350 ms this gives three 100 ms
            // sleeps, then 50 ms.
            long startTimeInMilliseconds = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            while (running && (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + DELTA_CHECK <= (startTimeInMilliseconds + milliseconds)))
            {
                Thread.Sleep(DELTA_CHECK);
            }
            long timeDifference = startTimeInMilliseconds + milliseconds - DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            if (running && timeDifference > 0)
            {
                Thread.Sleep((int)timeDifference);
            }
        }

        #endregion

        #region Server Listening

        /// <summary>
        /// Activates streaming of empatica watch for all registered events.
        /// Then launch the received method.
        /// </summary>
        private void StreamData()
        {
            // Only events with a handler at this point are subscribed; handlers added later get no
            // data until the next connection.
            if (OnAccDataReceived != null)
            {
                SendMessage(GetSubscriptionCommand(StreamingDataType.Acc));
            }
            if (OnBatteryDataReceived != null)
            {
                SendMessage(GetSubscriptionCommand(StreamingDataType.Battery));
            }
            if (OnBvpDataReceived != null)
            {
                SendMessage(GetSubscriptionCommand(StreamingDataType.Bvp));
            }
            if (OnGsrDataReceived != null)
            {
                SendMessage(GetSubscriptionCommand(StreamingDataType.Gsr));
            }
            // Hr and Ibi share one stream, because GetStreamName maps Hr to ibi.
            if (OnIbiDataReceived != null || OnHrDataReceived != null)
            {
                SendMessage(GetSubscriptionCommand(StreamingDataType.Ibi));
            }
            if (OnTagDataReceived != null)
            {
                SendMessage(GetSubscriptionCommand(StreamingDataType.Tag));
            }
            if (OnTemperatureDataReceived != null)
            {
                SendMessage(GetSubscriptionCommand(StreamingDataType.Temperature));
            }
            // Streaming before the receive starts, so that data already sent keeps it receiving.
            deviceStreaming = true;
            // Starts the read chain that keeps running while streaming; responses to later
            // commands arrive through it.
            Receive();

            // Blocks the worker until RequestStop sets StreamingDone.
            StreamingDone.WaitOne();
        }

        #endregion

        #region Socket Communication

        /// <summary>
        /// Sends the given message to the server and waits for a response.
        /// </summary>
        /// <param name="message"> The message to send. </param>
        private void SendMessage(string message)
        {
            if (running)
            {
                // Reset before sending, so a signal left by an earlier command or a stop cannot
                // let the waits below pass early.
                SendDone.Reset();
                ReceiveDone.Reset();

                Send(message);
                SendDone.WaitOne();

                // Before streaming, each command starts its own read; while streaming, the ongoing
                // read chain delivers the response.
                if (!deviceStreaming)
                {
                    Receive();
                }
                // There is no timeout: this blocks until an "R" response is processed or
                // RequestStop sets ReceiveDone.
                ReceiveDone.WaitOne();
            }
        }

        /// <summary>
        /// Starts receiving string messages from the remote device asynchronously.
        /// </summary>
        private void Receive()
        {
            // Each read chain gets its own MessageData, which carries incomplete lines from one
            // read to the next.
            MessageData messageData = new MessageData();
            socket.BeginReceive(messageData.Buffer, 0, MessageData.BUFFER_SIZE, SocketFlags.None, new AsyncCallback(ReceiveCallback), messageData);
        }

        /// <summary>
        /// Completes an asynchronous receive request from the remote device.
        /// </summary>
        /// <param name="asyncResult"> The status of an asynchronous operation. </param>
        private void ReceiveCallback(IAsyncResult asyncResult)
        {
            try
            {
                MessageData messageData = (MessageData)asyncResult.AsyncState;
                int bytesRead = socket.EndReceive(asyncResult);
                if (bytesRead > 0)
                {
                    // Decoded as ASCII and appended to any incomplete line kept from the previous
                    // read.
                    messageData.Message.Append(Encoding.ASCII.GetString(messageData.Buffer, 0, bytesRead));
                }
                else
                {
                    // The server has closed the connection.
                    HandleServerClosedException();
                    return;
                }

                // Lines are split on Environment.NewLine, so server lines must end with it.
                // Example with "\r\n": "R a\r\nX 1" gives "R a" to process and keeps "X 1" for the
                // next read.
                string[] messages = messageData.Messages;
                // A last message not yet ended by a new line waits for its rest in the next read.
                bool lastMessageEnded = messageData.Message.ToString().EndsWith(Environment.NewLine, StringComparison.Ordinal);
                messageData.Message.Clear();
                if (!lastMessageEnded)
                {
                    messageData.Message.Append(messages[messages.Length - 1]);
                    Array.Resize(ref messages, messages.Length - 1);
                }

                // One read at a time: once its response has come, the next command starts its own read.
                bool streaming = deviceStreaming;
                bool responseReceived = false;
                foreach (string message in messages)
                {
                    responseReceived |= message.Split(' ')[0].Equals(RESPONSE_INDICATOR);
                    ProcessMessage(message);
                }

                // Before streaming, receiving goes on until this read has received the response.
                if (streaming || !responseReceived)
                {
                    // Reuses the same MessageData, so the next read completes the kept partial
                    // line.
                    socket.BeginReceive(messageData.Buffer, 0, MessageData.BUFFER_SIZE, SocketFlags.None, new AsyncCallback(ReceiveCallback), messageData);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (NullReferenceException)
            {
            }
            catch (SocketException socketException) when (socketException.SocketErrorCode == SocketError.OperationAborted)
            {
                // The client has closed its socket while this read was pending.
            }
            catch (SocketException)
            {
                // Other socket errors mean the connection to the server is lost.
                HandleServerClosedException();
            }
            catch (Exception exception)
            {
                // Exceptions from ProcessMessage, such as parse failures, land here; no next read
                // is started, so this chain ends.
                OnExceptionOccured?.Invoke(exception);
            }
        }

        /// <summary>
        /// Processes the given server message.
        /// </summary>
        /// <param name="message"> The message to process. </param>
        private void ProcessMessage(string message)
        {
            // Split on whitespaces between words
            string[] splitString = message.Split(' ');

            // Any line whose first token is "R" is taken as the response to the pending command.
            if (splitString[0].Equals(RESPONSE_INDICATOR))
            {
                // Response
                response = message;
                splitResponse = splitString;

                OnAnswerReceived?.Invoke(response);

                ReceiveDone.Set();
            }
            else
            {
                // Streaming data
                for (StreamingDataType dataType = StreamingDataType.Acc; dataType < StreamingDataType.Last; dataType++)
                {
                    // The first enum name, in declaration order, that ends the first token
                    // (ignoring case) picks the type; lines matching none are dropped. Names are
                    // indexed by value, so the values must stay 0 to Last-1 in order.
                    if (splitString[0].EndsWith(streamingDataTypes[(int)dataType], StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (dataType == StreamingDataType.Acc)
                        {
                            // Acc lines carry a time stamp and three integer axes; other types
                            // carry a time stamp and one value. A missing or non-numeric field
                            // throws.
                            OnAccDataReceived?.Invoke(
                                double.Parse(splitString[1], CultureInfo.InvariantCulture),
                                int.Parse(splitString[2], CultureInfo.InvariantCulture),
                                int.Parse(splitString[3], CultureInfo.InvariantCulture),
                                int.Parse(splitString[4], CultureInfo.InvariantCulture)
                                );                            
                        }
                        else
                        {
                            InvokeStandardEvent(
                                dataType,
                                double.Parse(splitString[1], CultureInfo.InvariantCulture),
                                double.Parse(splitString[2], CultureInfo.InvariantCulture)
                                );
                        }
                        // Only the first matching type handles the line.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the given string message.
        /// </summary>
        /// <param name="message"> The string message to send. </param>
        private void Send(string message)
        {
            // Each command is one ASCII line ended by Environment.NewLine; characters outside
            // ASCII become '?'.
            byte[] byteData = Encoding.ASCII.GetBytes(message + Environment.NewLine);

            socket.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), socket);
        }

        /// <summary>
        /// Completes an asynchronous send request to the remote device.
        /// </summary>
        /// <param name="asyncResult"> The status of an asynchronous operation. </param>
        private void SendCallback(IAsyncResult asyncResult)
        {
            try
            {
                socket.EndSend(asyncResult);

                SendDone.Set();
            }
            catch (SocketException)
            {
                HandleServerClosedException();
            }
            catch (Exception exception)
            {
                OnExceptionOccured?.Invoke(exception);
            }
        }
        
        #endregion

        #region Helper methods

        /// <summary>
        /// Closes the socket when a server connection issue occurs.
        /// </summary>
        private void HandleServerClosedException()
        {
            // Cleared first so RequestStop does not try to send device_disconnect to a closed
            // server, and instead releases the pending waits.
            deviceStreaming = false;
            RequestStop();

            Debug.LogError("EmpaticaWatchClient : Empatica server has unexpectedly exited. Please restart it and call StartClient() to start again the communication.");
        }

        /// <summary>
        /// Gets the Empatica server streaming stream name corresponding to the given streaming data type.
        /// </summary>
        /// <param name="dataType"> The streaming data type. </param>
        /// <returns> The stream name associated with the streaming data type. </returns>
        private string GetStreamName(StreamingDataType dataType)
        {
            // Hr has no stream of its own and is served by the ibi stream.
            if (dataType == StreamingDataType.Hr)
            {
                dataType = StreamingDataType.Ibi;
            }

            if (dataType == StreamingDataType.Temperature)
            {
                return "tmp";
            }
            if (dataType == StreamingDataType.Battery)
            {
                return "bat";
            }
            // Other types use their lower-case enum name, such as "gsr" for Gsr.
            return dataType.ToString().ToLower();
        }

        /// <summary>
        /// Creates the empatica server command indicating wanting to get streaming data of the given data type.
        /// </summary>
        /// <param name="dataType"> The streaming data type. </param>
        /// <returns> The subscription command as a string. </returns>
        private string GetSubscriptionCommand(StreamingDataType dataType)
        {
            // Example: Temperature gives "device_subscribe tmp ON".
            return SUBSCRIBE_COMMAND + " " + GetStreamName(dataType) + " ON";
        }

        /// <summary>
        /// Creates the empatica server command indicating wanting to end getting streaming data of the given data type.
        /// </summary>
        /// <param name="dataType"> The streaming data type. </param>
        /// <returns> The unsubscription command as a string. </returns>
        private string GetUnsubscriptionCommand(StreamingDataType dataType)
        {
            return SUBSCRIBE_COMMAND + " " + GetStreamName(dataType) + " OFF";
        }

        /// <summary>
        /// Invokes the event associated with the given data type with the given time stamp and data.
        /// Has no effect if no event is associated with the given data type.
        /// </summary>
        /// <param name="streamingDataType"> The streaming data type. </param>
        /// <param name="timeStamp"> The data time stamp. </param>
        /// <param name="data"> The data. </param>
        private void InvokeStandardEvent(StreamingDataType streamingDataType, double timeStamp, double data)
        {
            // Acc and Last have no case here and raise nothing.
            switch (streamingDataType)
            {
                case StreamingDataType.Bvp:
                    OnBvpDataReceived?.Invoke(timeStamp, data);
                    break;
                case StreamingDataType.Gsr:
                    OnGsrDataReceived?.Invoke(timeStamp, data);
                    break;
                case StreamingDataType.Temperature:
                    OnTemperatureDataReceived?.Invoke(timeStamp, data);
                    break;
                case StreamingDataType.Tag:
                    OnTagDataReceived?.Invoke(timeStamp, data);
                    break;
                case StreamingDataType.Battery:
                    OnBatteryDataReceived?.Invoke(timeStamp, data);
                    break;
                case StreamingDataType.Hr:
                    OnHrDataReceived?.Invoke(timeStamp, data);
                    break;
                case StreamingDataType.Ibi:
                    OnIbiDataReceived?.Invoke(timeStamp, data);
                    break;
            }
        }

        #endregion
    }

    /// <summary>
    /// Types of the different data send by the Empatica wristbands.
    /// </summary>
    public enum StreamingDataType
    {
        Acc, // https://developer.empatica.com/documentation/windows-bluetooth#accelerometer
        Bvp, // https://developer.empatica.com/documentation/windows-bluetooth#blood-volume-pulse
        Gsr, // https://developer.empatica.com/documentation/windows-bluetooth#galvanic-skin-response
        Temperature, // https://developer.empatica.com/documentation/windows-bluetooth#temperature
        Tag, // https://developer.empatica.com/documentation/windows-bluetooth#tags
        Battery, // https://developer.empatica.com/documentation/windows-bluetooth#battery
        Hr, // https://developer.empatica.com/documentation/windows-bluetooth#heart-rate
        Ibi, // https://developer.empatica.com/documentation/windows-bluetooth#interbeat-interval
        /// <summary>
        /// Not a data type: it bounds the loop in ProcessMessage, so new members go before it.
        /// </summary>
        Last
    }
}
