using System;

namespace FenteVo.Cooperation {
    /// <summary>
    /// Contains identification information given to a communication counterpart
    /// after communication handshake.
    /// </summary>
    public class ProgramIdentification {

        /// <summary>
        /// The full name FenteVo.Cooperation.ProgramCode names the namespace-level type, not the
        /// enum nested in this class.
        /// </summary>
        public ProgramIdentification(FenteVo.Cooperation.ProgramCode programCode, ApplicationVersion version) {
            Code = programCode;
            Version = version;
        }

        /// <summary>
        /// Gets or sets a program code.
        /// </summary>
        public FenteVo.Cooperation.ProgramCode Code { get; set; }

        /// <summary>
        /// Gets or sets program version.
        /// </summary>
        public ApplicationVersion Version { get; set; }


        /// <summary>
        /// Defines a program code for program identification.
        /// </summary>
        public enum ProgramCode {
            /// <summary>
            /// The codes identify this program to the counterpart, so existing values must keep
            /// their numbers. 0x04 is not assigned.
            /// </summary>
            Unknown = 0x00,
            iGSNTConfig = 0x01,
            GenConfig = 0x02,
            InteliMonitor = 0x03,
            ArchiveEdit = 0x05,
            iDConfig = 0x06,
            DriveConfig = 0x07,
            LiteEdit = 0x08,
            iLNTConfig = 0x09,
            IGSNTAutGenerArchive = 0x0A,
            MPConfig = 0x0B,
            ArchiveImport = 0x0C,
            DriveMonitor = 0x0D,
            InteliVision8 = 0x0E,
            GenConfigIS3 = 0x0F,
            NanoEdit = 0x10,
            DriveEdit = 0x11,
            MPNano = 0x12,
            APM303Configurator = 0x13,
            IS3Config = 0x14,
            LiteEdit3 = 0x15,
            iL3Config = 0x16,
            CommunicationServer = 0x17,
            IL3ConfigurationLibrary = 0x18


        }
    }


}
