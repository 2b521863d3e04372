using System;

namespace FenteVo.Cooperation {
    /// <summary>
    /// Contains identification information given to a communication counterpart
    /// after communication handshake.
    /// </summary>
    public class ProgramIdentification {

        public ProgramIdentification(ProgramCode programCode, ApplicationVersion version) {
            Code = programCode;
            Version = version;
        }

        /// <summary>
        /// Gets or sets a program code.
        /// </summary>
        public ProgramCode Code { get; set; }

        /// <summary>
        /// Gets or sets program version.
        /// </summary>
        public ApplicationVersion Version { get; set; }

    }


}
