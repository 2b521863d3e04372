using System.Collections;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller identification features.
	/// </summary>
	[DataContract]
	public class ControllerIdentificationFeatures
    {
        /// <summary>
        /// Gets the branch features.
        /// </summary>
        [DataMember]
		public byte Branch { get; set; }

        /// <summary>
        /// Gets the features <see cref="BitArray"/>.
        /// </summary>
        [DataMember]
		public BitArray Features { get; set; }
	}
}
