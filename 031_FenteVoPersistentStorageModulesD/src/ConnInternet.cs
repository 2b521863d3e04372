using System;
using System.Net;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Internet socket connection parameters.
    /// </summary>
    [Serializable]
    public class ConnInternet : ISerializable
    {
        /// <summary>
        /// Defautl port number.
        /// </summary>
        public const int DefaultPort = 23;
        
        /// <summary>
        /// Gets or sets controller IP address.
        /// </summary>
        public IPAddress IpAddress { get; set; }

        /// <summary>
        /// Gets or sets controller port number.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ConnInternet()
        {
            Port = DefaultPort;
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="ipAddress">
        /// Controller IP address.
        /// </param>
        /// <param name="port">
        /// Controller port number.
        /// </param>
        public ConnInternet(IPAddress ipAddress, int port=DefaultPort)
        {
            IpAddress = ipAddress;
            Port = port;
        }

        /// <summary>
        ///     Initializes a new instance of the ConnInternet class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public ConnInternet(SerializationInfo info, StreamingContext context)
        {
            // Any version other than 1.0 leaves IpAddress null and Port zero, not the default port
            // of 23.
            if ((System.Version)info.GetValue("MyVersion", typeof(System.Version)) == CurrentItemVersion)
            {
                IpAddress = (IPAddress)info.GetValue(nameof(IpAddress), typeof(IPAddress));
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
            var other = obj as ConnInternet;
            // Equals on IPAddress compares address values, so two separately parsed equal
            // addresses match; a null address only matches another null.
            return other != null && (Equals(IpAddress, other.IpAddress) && Equals(Port, other.Port));
        }

        /// <summary>
        /// Standard override.
        /// </summary>
        /// <returns>
        /// Standard behavior.
        /// </returns>
        public override int GetHashCode()
        {
            // Reference-based hash; equal instances may land in different hash buckets.
            return base.GetHashCode();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // IpAddress is stored as an object and may be null; the reader casts it back without a
            // null check.
            info.AddValue(nameof(IpAddress), IpAddress);
            info.AddValue(nameof(Port), Port);
            info.AddValue("MyVersion", CurrentItemVersion);
        }

        private static readonly System.Version CurrentItemVersion = new System.Version(1, 0);
    }
}
