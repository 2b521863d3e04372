/*
 * Gathers one terminal's identification, branch, software version, features, status, supported
 * configuration range, and required versus actual image and font versions with hashes into one
 * serializable record.
 */
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    public class ControllerTerminalDescription
    {
        #region Public Members
        [DataMember]
        public ControllerTerminalIdentification TerminalIdentification { get; set; }

        [DataMember]
        public byte Branch { get; set; }

        [DataMember]
        public ControllerApplicationVersion SoftwareVersion { get; set; }

        [DataMember]
        public ControllerTerminalDescriptionFeatures Features { get; set; }

        [DataMember]
        public ControllerTerminalDescriptionStatus Status { get; set; }

        /// <summary>
        /// Min and Max are separate bytes, each from 0 to 255; nothing here checks that Min does
        /// not exceed Max.
        /// </summary>
        [DataMember]
        public byte SupportedCfgTerminalMin { get; set; }

        [DataMember]
        public byte SupportedCfgTerminalMax { get; set; }

        [DataMember]
        public ControllerApplicationVersion RequiredImagesVersion { get; set; }

        [DataMember]
        public ControllerApplicationVersion ActualImagesVersion { get; set; }

        /// <summary>
        /// The array length is not checked here, though an MD5 digest is 16 bytes; the value stays
        /// null unless assigned.
        /// </summary>
        [DataMember]
        public byte[] ActualImagesMd5Hash { get; set; }

        [DataMember]
        public ControllerApplicationVersion RequiredFontsVersion { get; set; }

        [DataMember]
        public ControllerApplicationVersion ActualFontsVersion { get; set; }

        [DataMember]
        public byte[] ActualFontsMd5Hash { get; set; }
        #endregion
    }
}
