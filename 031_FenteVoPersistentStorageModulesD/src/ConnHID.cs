using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Quick Connect connection parameters.
    /// </summary>
    [Serializable]
    public class ConnHid : ISerializable
    {
        /// <summary>
        /// Gets or sets device serial number.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ConnHid()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="serialNumber">
        /// Device serial number.
        /// </param>
        public ConnHid(string serialNumber)
        {
            SerialNumber = serialNumber;
        }

        /// <summary>
        ///     Initializes a new instance of the ConnHID class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public ConnHid(SerializationInfo info, StreamingContext context)
        {
            // Payloads with any other version load with a null serial number.
            if ((System.Version)info.GetValue("MyVersion", typeof(System.Version)) == CurrentItemVersion)
            {
                SerialNumber = info.GetString(nameof(SerialNumber));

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
            var other = obj as ConnHid;
            // Serial numbers are compared with ordinal string equality; two null numbers count as
            // equal.
            return other != null && Equals(SerialNumber, other.SerialNumber);
        }

        /// <summary>
        /// Standard override.
        /// </summary>
        /// <returns>
        /// Standard behavior.
        /// </returns>
        public override int GetHashCode()
        {
            // Reference-based hash; do not rely on it for value lookups.
            return base.GetHashCode();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(SerialNumber), SerialNumber);
            // The tag name must match the reader's "MyVersion" literal exactly.
            info.AddValue("MyVersion", CurrentItemVersion);
        }

        private static readonly System.Version CurrentItemVersion = new System.Version(1, 0);
    }
}
