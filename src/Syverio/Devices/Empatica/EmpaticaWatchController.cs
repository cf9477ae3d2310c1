using CYTATOR.Syverio.Common;
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CYTATOR.Syverio.Devices.Empatica
{
    /// <summary>
    /// This class manages the service communicating with the Empatica wristband.
    /// </summary>
    public class EmpaticaWatchController : MonoBehaviour
    {
        // Instance and controller fields
        private EmpaticaWatchClient client;
        /// <summary>
        /// Shared by every controller. There is one server process for all of them, and
        /// clientNumber counts started clients across controllers, so only the last one stops the
        /// server.
        /// </summary>
        private static Process server;
        private static int clientNumber;

        // Empatica server parameter constants
        private const string API_KEY = "YOUR_EMPATICA_API_KEY";
        /// <summary>
        /// Relative to a program files folder, using Windows separators.
        /// </summary>
        private const string EMPATICA_SERVER_FOLDER = @"Empatica\EmpaticaBLEServer\";
        private const string EMPATICA_SERVER_EXE = "EmpaticaBLEServer.exe";

        /// <summary>
        /// Passed both to the server on its command line and to the client, so the two always
        /// agree.
        /// </summary>
        public const string SERVER_ADDRESS = "127.0.0.1";
        public const int SERVER_PORT = 28000;

        private const int EXIT_TIME = 500;

        #region Unity Methods

        // Called when the object becomes enabled and active.
        // https://docs.unity3d.com/ScriptReference/MonoBehaviour.OnEnable.html
        private void OnEnable()
        {
            // Server first, because StartClient does nothing while server is null.
            StartServer();
            StartClient();
        }

        // This function is called when the object becomes disabled or inactive.
        // https://docs.unity3d.com/ScriptReference/MonoBehaviour.OnDisable.html
        private void OnDisable()
        {
            // Client first, so clientNumber drops before StopServer checks it.
            StopClient();
            StopServer();
        }

        #endregion

        /// <summary>
        /// Starts the the Empatica BLE server.
        /// </summary>
        public void StartServer()
        {
            if (server == null)
            {
                string serverPath = SearchServer();
                if (serverPath == null)
                {
                    Debug.LogError("EmpaticaWatchController : the Empatica server is not found in the computer programs folders. Please install it in order to communicate with the Empatica watch.");
                    return;
                }

                ProcessStartInfo startInfo = new ProcessStartInfo {
                    FileName = "cmd.exe",
                    Arguments = string.Format(@"/C ""{0}"" {1} {2} {3}", serverPath, API_KEY, SERVER_ADDRESS, SERVER_PORT),
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    CreateNoWindow = true
                };

                // Process.Start returns the cmd process, so StopServer finds the server by its exe
                // name instead.
                server = Process.Start(startInfo);
            }
        }

        /// <summary>
        /// Searches the Empatica exe file in the 32bits programs folder, then the 64bits folder.
        /// If not found, searches for the exe path through the file utilities.
        /// </summary>
        /// <returns> The Empatica server file path. null if not found. </returns>
        private string SearchServer()
        {
            string fileName = Path.Combine(FileUtil.ProgramFilesx86, EMPATICA_SERVER_FOLDER + EMPATICA_SERVER_EXE);
            if (File.Exists(fileName))
            {
                return fileName;
            }

            fileName = Path.Combine(FileUtil.ProgramFiles, EMPATICA_SERVER_FOLDER + EMPATICA_SERVER_EXE);
            if (File.Exists(fileName))
            {
                return fileName;
            }

            return FileUtil.FindExePath(EMPATICA_SERVER_EXE);
        }

        /// <summary>
        /// Stops the BLE Empatica server if needed.
        /// </summary>
        public void StopServer()
        {
            // Runs only when no client is left; every process named EmpaticaBLEServer is stopped,
            // not only the one started here.
            if (clientNumber == 0 && server != null)
            {
                foreach (Process serverProcess in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(EMPATICA_SERVER_EXE)))
                {
                    StopProcess(serverProcess);
                }
                server.Dispose();
                server = null;
            }
        }

        /// <summary>
        /// Implementation of the Empatica BLE server opened processes stopping.
        /// </summary>
        /// <param name="process"> The process to stop. </param>
        private void StopProcess(Process process)
        {
            // Waits up to EXIT_TIME (500 ms) per process before killing it.
            if (!process.WaitForExit(EXIT_TIME))
            {
                process.Kill();
            }
            process.Dispose();
        }

        /// <summary>
        /// Starts the internal Empatica watch client.
        /// </summary>
        public void StartClient()
        {
            // At most one client per controller, and none without a server.
            if (server != null && client == null)
            {
                clientNumber++;

                client = EmpaticaWatchClient.RunNewClient(SERVER_ADDRESS, SERVER_PORT);

                // The three data handlers below decide the subscriptions: tmp, gsr, and ibi for
                // HR.
                client.OnExceptionOccured += HandleClientException;
                client.OnAnswerReceived += HandleClientAnswer;

                client.OnTemperatureDataReceived += (timeStamp, data) => Debug.Log($"TMP[{timeStamp}]: {data}");
                client.OnGsrDataReceived += (timeStamp, data) => Debug.Log($"GSR[{timeStamp}]: {data}");
                client.OnHrDataReceived += (timeStamp, data) => Debug.Log($"HR[{timeStamp}]: {data}");
            }
        }

        /// <summary>
        /// Stops the internal Empatica watch client.
        /// </summary>
        public void StopClient()
        {
            if (client != null)
            {
                // Blocks for up to 1000 ms while the client thread ends.
                client.StopClient();
                client = null;
                clientNumber--;
            }
        }

        /// <summary>
        /// Prints the message of an exception thrown by the client.
        /// </summary>
        /// <param name="exception"> The exception. </param>
        private void HandleClientException(Exception exception)
        {
            Debug.LogError("EmpaticaWatchClient: " + exception.Message + Environment.NewLine + $"Exception type: {exception.GetType()}{Environment.NewLine}{exception.StackTrace}");
        }

        /// <summary>
        /// Prints the message received by the client.
        /// </summary>
        /// <param name="message"> The client's received message. </param>
        private void HandleClientAnswer(string message)
        {
            Debug.Log("MSG: " + message);
        }
    }
}
