using System;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
    /// <summary>
    /// EventArgs for Connection updated event
    /// </summary>
    public class ConnectionUpdatedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionUpdatedEventArgs" /> class.
        /// </summary>
        /// <param name="connectionDto">The connection dto.</param>
        public ConnectionUpdatedEventArgs(ConnectionDto connectionDto)
        {
            // The value may be null when the connection could not be read back.
            ConnectionDto = connectionDto;
        }

        /// <summary>
        /// ConnectionDto of updated connection.
        /// </summary>
        public ConnectionDto ConnectionDto { get; private set; }
    }
}
