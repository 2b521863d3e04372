/*
 * Reports as three serializable flags whether the terminal's firmware, images and fonts are valid;
 * each defaults to false until set.
 */
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    public class ControllerTerminalDescriptionStatus
    {
        #region Public Members
        [DataMember]
        public bool IsFirmwareValid { get; set; }

        [DataMember]
        public bool AreImagesValid { get; set; }

        [DataMember]
        public bool AreFontsValid { get; set; }
        #endregion
    }
}
