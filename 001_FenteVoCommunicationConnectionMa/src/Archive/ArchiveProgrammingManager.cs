using System.Linq;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Programming;
using FenteVo.Communication.Core.Terminals;

namespace FenteVo.Communication.ConnectionManager.Archive
{
    /// <summary>
    /// Manager used for programming controller when connected by binary archive.
    /// </summary>
    public class ArchiveProgrammingManager : IProgrammingManager
    {
        #region Private Fields

        private readonly ConnectionArchive _archive;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes new instance of <see cref="ArchiveProgrammingManager"/> class.
        /// </summary>
        /// <param name="archive">Archive on which should be programming</param>
        public ArchiveProgrammingManager(ConnectionArchive archive)
        {
            _archive = archive;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// A copy is stored so that later changes to the caller's array do not change the archive.
        /// The ConfigurationTable setter may clear the history.
        /// </summary>
        public void WriteConfiguration(byte[] configuration)
        {
            _archive.ConfigurationTable = configuration.ToArray();
        }

        public void WriteFirmware(byte[] firmware, SpiSlot? spiSlot)
        {
            throw new System.NotSupportedException("Writing firmware isn't supported for BinaryArchive.");
        }

        public void WriteFirmware(byte[] firmware, TerminalIdentification terminalIdentification)
        {
            throw new System.NotSupportedException("Writing firmware isn't supported for BinaryArchive.");
        }

        /// <summary>
        /// Succeeds without doing anything, so programming sequences that end with a reset can run
        /// against an archive.
        /// </summary>
        public void ResetController(byte[] configuration)
        {
            // archive can't be reset, so there is no reason to do anything in here
        }

        #endregion
    }
}
