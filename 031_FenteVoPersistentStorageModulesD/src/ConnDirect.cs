using System;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Direct COM connection parameters.
    /// </summary>
    [Serializable]
    public class ConnDirect : ISerializable
    {
        /// <summary>
        /// Port index.
        /// </summary>
        public uint ComPort { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ConnDirect()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="comPort">
        /// Port index.
        /// </param>
        public ConnDirect(uint comPort)
        {
            ComPort = comPort;
        }

        /// <summary>
        ///     Initializes a new instance of the ConnDirect class.
        /// </summary>
        /// <param name="info">
        ///     Serialization.
        /// </param>
        /// <param name="context">
        ///     Streaming context.
        /// </param>
        public ConnDirect(SerializationInfo info, StreamingContext context)
        {
            // Only a payload tagged with exactly version 1.0 is read; any other version leaves
            // ComPort at zero instead of failing.
            if ((System.Version)info.GetValue("MyVersion", typeof(System.Version)) == CurrentItemVersion)
            {
                ComPort = info.GetUInt32(nameof(ComPort));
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
            var other = obj as ConnDirect;
            // Two instances are equal when their port indexes match, regardless of how each was
            // created.
            return other != null && Equals(ComPort, other.ComPort);
        }

        /// <summary>
        /// Standard override.
        /// </summary>
        /// <returns>
        /// Standard behavior.
        /// </returns>
        public override int GetHashCode()
        {
            // Hash stays reference based, so two equal instances can hash differently and should
            // not be used as dictionary keys by value.
            return base.GetHashCode();
        }

        /// <inheritdoc />
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(ComPort), ComPort);
            // The version tag is written last, but lookups in SerializationInfo are by name, so
            // order does not matter to the reader.
            info.AddValue("MyVersion", CurrentItemVersion);

        }

        private static readonly System.Version CurrentItemVersion = new System.Version(1, 0);
    }
}
