using System;

namespace FenteVo.PersistentStorageModules.Dto
    {
        /// <summary>
        /// Serialization context information.
        /// </summary>
        [Serializable]
        public class ContextInfo
        {
            /// <summary>
            /// True if object is serialized by WCF.
            /// </summary>
            public bool WcfSerialization { get; set; }

            /// <summary>
            /// Gets or sets serialized version of DTO itself.
            /// </summary>
            public System.Version DtoVersion { get; set; }

            /// <summary>
            /// Default constructor.
            /// </summary>
            public ContextInfo()
            {
            }
        }
}
