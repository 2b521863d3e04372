/*
 * Lists which optional terminal capabilities are supported as four serializable flags; each
 * defaults to false, so an unset record reports nothing as supported.
 */
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    public class ControllerTerminalDescriptionFeatures
    {
        #region Public Members
        [DataMember]
        public bool IsSplashScreenSupported { get; set; }

        [DataMember]
        public bool IsServiceScreenSupported { get; set; }

        [DataMember]
        public bool IsImagesDataSupported { get; set; }

        [DataMember]
        public bool IsFontsDataSupported { get; set; }
        #endregion
    }
}
