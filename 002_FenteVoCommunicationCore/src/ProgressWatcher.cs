using FenteVo.Communication.Core.Contexts;
using System;

namespace FenteVo.Communication.Core
{
    /// <summary>
    /// Class for watching progress.
    /// </summary>
    class ProgressWatcher
    {
        readonly IContext _context;
        readonly uint _expectedDataLength;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressWatcher"/> class.
        /// </summary>
        /// <param name="context"><see cref="IContext"/> object with callbacks.</param>
        /// <param name="expectedDataLength">The expected data length.</param>
        public ProgressWatcher(IContext context, uint expectedDataLength)
        {
            _context = context;
            _expectedDataLength = expectedDataLength;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            // Resets the counters only; the expected length fixed at construction stays, so one
            // watcher can be reused for a repeat of the same transfer.
            ProcessedBlock = 0;
            ProcessedDataLength = 0;
        }

        /// <summary>
        /// Adds the block.
        /// </summary>
        /// <param name="dataSize">Size of the data.</param>
        public void AddBlock(uint dataSize)
        {
            ProcessedBlock++;
            ProcessedDataLength += dataSize;
            // Reports the running total against the expected total; the id is always Guid.Empty
            // and the final flag always false, so completion is never signalled from here.
            _context.Callbacks.OnProgressChanged(Guid.Empty, _expectedDataLength, ProcessedDataLength , false);
        }

        /// <summary>
        /// Gets the processed block.
        /// </summary>
        /// <value>
        /// The processed block.
        /// </value>
        public uint ProcessedBlock { get; private set; }

        /// <summary>
        /// Gets the length of the processed data.
        /// </summary>
        /// <value>
        /// The length of the processed data.
        /// </value>
        public uint ProcessedDataLength { get; private set; }

        /// <summary>
        /// Gets the length of the remaining data.
        /// </summary>
        /// <value>
        /// The length of the remaining data.
        /// </value>
        internal uint RemainingDataLength => _expectedDataLength > 0 ? _expectedDataLength - ProcessedDataLength : 0;
    }
}
