/*
 * Frames messages without encrypting them. A leading byte holds the number of _blockSize blocks,
 * followed by the message zero-padded to that many blocks. A reader takes the one-byte header,
 * then reads blockSize times its value. DecryptMessage drops only the header and keeps the
 * padding.
 */
using System;
using System.Linq;

namespace FenteVo.Communication.Core.Ciphering
{
    class NoCipherAligned : ICipher
    {
        private readonly int _blockSize;

        internal NoCipherAligned(int blockSize)
        {
            _blockSize = blockSize;
        }

        public byte[] EncryptMessage(byte[] message)
        {
            var blocksCount = GetBlocksCount(message);
            var result = new byte[(_blockSize * blocksCount) + 1];
            message.CopyTo(result, 1);
            result[0] = blocksCount;
            return result;
        }

        public byte[] DecryptMessage(byte[] message)
        {
            var result = new byte[message.Length - 1];
            Buffer.BlockCopy(message, 1, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Ceiling division capped at 255. For example, 20 bytes at block size 16 gives 2; at that
        /// size, messages above 4080 bytes throw.
        /// </summary>
        private byte GetBlocksCount(byte[] message)
        {
            var blocksCount = ((message.Length + _blockSize - 1) / _blockSize);
            if (blocksCount > 255)
            {
                throw new ArgumentException("Number of blocks can't fit to one byte.");
            }

            return (byte)blocksCount;
        }

        public int GetLengthOfFixedPartOfEncryptedMessage(int lengthOfFixedPartOfDecryptedMessage)
        {
            return 1;
        }

        public int GetLengthOfRemainingPartOfEncryptedMessage(byte[] fixedPartOfEncryptedMessage, Func<byte[], int> providerOfLengthOfRemainingPartOfDecryptedMessage)
        {
            // Single throws unless the fixed part is exactly one byte; the provider is not used.
            var blocksCount = fixedPartOfEncryptedMessage.Single();
            return _blockSize * blocksCount;
        }
    }
}
