using System;
using System.Text;

namespace CYTATOR.Syverio.Devices.Empatica
{
    /// <summary>
    /// Protects a message as it could come in chunk and acts as an interface for easier message manipulation.
    /// </summary>
    internal class MessageData
    {
        /// <summary>
        /// Number of bytes each receive call can read.
        /// </summary>
        public const int BUFFER_SIZE = 4096;
        public static readonly string[] MessageSeperator = new string[] { Environment.NewLine };
    
        /// <summary>
        /// Gets the splitted incomplete message as a string array.
        /// </summary>
        public string[] Messages => Message.ToString().Split(MessageSeperator, StringSplitOptions.RemoveEmptyEntries);

        public readonly byte[] Buffer = new byte[BUFFER_SIZE];
        /// <summary>
        /// Holds text not yet split into lines, including an incomplete last line.
        /// </summary>
        public readonly StringBuilder Message = new StringBuilder();
    }
}
