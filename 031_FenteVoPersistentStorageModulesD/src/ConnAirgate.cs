using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Parameters of Airgate connection.
    /// </summary>
    [Serializable]
    public class ConnAirgate : ISerializable
    {
        /// <summary>
        /// Default Airgate port number.
        /// </summary>
        public const int DefaultPort = 44445;
        
        /// <summary>
        /// Gets or sets Airgate ID.
        /// </summary>
        public string AirgateId { get; set; }

        /// <summary>
        /// Gets or sets Airgate server address.
        /// </summary>
        public string AirgateServerAddress { get; set; }

        /// <summary>
        /// Gets or sets Airgate port number.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ConnAirgate()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="airgateId">
        /// Airgate ID.
        /// </param>
        /// <param name="airgateServerAddress">
        /// Address of Airgate server.
        /// </param>
        /// <param name="port">
        /// Airgate port.
        /// </param>
        public ConnAirgate(string airgateId, string airgateServerAddress=null, int port=DefaultPort)
        {
            AirgateId = airgateId;
            AirgateServerAddress = airgateServerAddress;
            Port = port;
        }

        /// <summary>
        ///     Initializes a new instance of the ConnAirgate class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public ConnAirgate(SerializationInfo info, StreamingContext context)
        {
            // A mismatched version leaves all three fields at their defaults, with Port zero
            // rather than 44445.
            if ((System.Version)info.GetValue("MyVersion", typeof(System.Version)) == CurrentItemVersion)
            {
                AirgateId = info.GetString(nameof(AirgateId));
                // The server address may be null, as the constructor's default allows, and
                // GetString returns null for it.
                AirgateServerAddress = info.GetString(nameof(AirgateServerAddress));
                Port = info.GetInt32(nameof(Port));
            }
        }

        /// <summary>
        /// Object equality.
        /// </summary>
        /// <param name="obj">
        /// Compared object.
        /// </param>
        /// <returns>
        /// True if equal.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as ConnAirgate;
            // All three values must match; a null server address equals only another null.
            return other != null && (Equals(AirgateId, other.AirgateId) && Equals(AirgateServerAddress, other.AirgateServerAddress) && Equals(Port, other.Port));
        }

        /// <summary>
        /// Standard override.
        /// </summary>
        /// <returns>
        /// Standard behavior.
        /// </returns>
        public override int GetHashCode()
        {
            // Value-based hash over the same three values that Equals compares.
            return unchecked((((AirgateId?.GetHashCode() ?? 0) * 397) ^ (AirgateServerAddress?.GetHashCode() ?? 0)) * 397 ^ Port);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(AirgateId), AirgateId);
            info.AddValue(nameof(AirgateServerAddress), AirgateServerAddress);
            info.AddValue(nameof(Port), Port);
            // Readers compare this tag exactly, so raising the version makes every older stored
            // connection load empty.
            info.AddValue("MyVersion", CurrentItemVersion);
        }

        private static readonly System.Version CurrentItemVersion = new System.Version(1, 0);
    }
}
