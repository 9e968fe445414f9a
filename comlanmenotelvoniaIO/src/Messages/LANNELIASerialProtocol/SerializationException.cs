using System;

namespace com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol
{
    /// <summary>
    /// Exception class for serialization and/or deserialization exceptions.
    /// </summary>
    public sealed class SerializationException : Exception
    {
        /// <summary>
        /// Raised on malformed frames, such as a bad preamble or oversized length.
        /// </summary>
        public SerializationException(string message) : base(message)
        {
        }
    }
}
