/*
 * Carries an ArchiveError code, with an optional message, so a caller can tell which archive check
 * failed, for example a CRC mismatch.
 */
using System;

namespace FenteVo.Controller.Archives
{
    public class ArchiveException : Exception
    {
        public ArchiveException(ArchiveError archiveError)
        {
            ArchiveError = archiveError;
        }

        public ArchiveException(ArchiveError archiveError, string message) : base(message)
        {
            ArchiveError = archiveError;
        }

        public ArchiveError ArchiveError { get; private set; }
    }
}
