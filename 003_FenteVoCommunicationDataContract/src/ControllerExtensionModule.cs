using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents an extension module.
	/// </summary>
	[DataContract]
	public class ControllerExtensionModule
    {
        /// <summary>
        /// Extension module code.
        /// </summary>
        [DataMember]
        public int Code { get; set; }

        /// <summary>
        /// Extension module name.
        /// </summary>
        [DataMember]
        public ControllerName Name { get; set; }
	}
}
