/*
 * Blowfish-style 64-bit block encryption over a static key schedule. Messages are framed as a
 * block-count byte followed by 8-byte blocks. The static EncryptMessage pads to whole blocks and
 * encrypts in place from offset 1, and the static DecryptMessage reverses it. Through ICipher,
 * encryption uses these methods, while decryption and both length queries pass through _noCipher
 * unchanged.
 */
using System;

namespace FenteVo.Communication.Core.Ciphering
{
    class BlowfishCipher : ICipher
    {
        #region Constants

        private const byte BlockSize = 8;

        private const byte BlowfishIterations = 16;

        // Key schedule placeholders: 18 P-array entries and 256 S-box entries.
        private static readonly uint[] PArray = new uint[18];

        private static readonly uint[] SBox = new uint[256];
        #endregion

        #region Private Functions
        private readonly ICipher _noCipher = new NoCipher();

        private static void Swap(ref uint a, ref uint b)
        {
            var t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// Reads two 32-bit halves in platform byte order, runs 16 rounds and writes them back in
        /// place. Each round XORs the left half with PArray[i] and XORs ((S[b3]+S[b2])^S[b1])+S[b0]
        /// of its bytes into the right half. All four lookups use the one SBox.
        /// </summary>
        private static void EncryptBlock(ref byte[] data, int startIndex)
        {
            var xl = BitConverter.ToUInt32(data, startIndex);
            var xr = BitConverter.ToUInt32(data, startIndex + 4);

            for (var i = 0; i < BlowfishIterations; i++)
            {
                xl ^= PArray[i];
                var byteArr = BitConverter.GetBytes(xl);
                xr = (SBox[byteArr[3]] + SBox[byteArr[2]] ^ SBox[byteArr[1]]) + SBox[byteArr[0]] ^ xr;
                Swap(ref xl, ref xr);
            }

            // Undoes the last round's swap before whitening with PArray[16] and PArray[17].
            Swap(ref xl, ref xr);
            xr ^= PArray[BlowfishIterations];
            xl ^= PArray[BlowfishIterations + 1];

            BitConverter.GetBytes(xl).CopyTo(data, startIndex);
            BitConverter.GetBytes(xr).CopyTo(data, startIndex + 4);
        }

        /// <summary>
        /// Mirrors EncryptBlock, using PArray from index 17 down to 2 in the rounds and then 1 and
        /// 0, so it inverts encryption under the same tables.
        /// </summary>
        private static void DecryptBlock(byte[] data, int startIndex)
        {
            var xl = BitConverter.ToUInt32(data, startIndex);
            var xr = BitConverter.ToUInt32(data, startIndex + 4);

            for (var i = BlowfishIterations + 1; i > 1; i--)
            {
                xl ^= PArray[i];
                var byteArr = BitConverter.GetBytes(xl);
                xr = (SBox[byteArr[3]] + SBox[byteArr[2]] ^ SBox[byteArr[1]]) + SBox[byteArr[0]] ^ xr;
                Swap(ref xl, ref xr);
            }

            Swap(ref xl, ref xr);
            xr ^= PArray[1];
            xl ^= PArray[0];

            BitConverter.GetBytes(xl).CopyTo(data, startIndex);
            BitConverter.GetBytes(xr).CopyTo(data, startIndex + 4);
        }

        /// <summary>
        /// Ceiling division: 10 bytes gives (10 + 7) / 8 = 2 blocks, and 0 bytes gives 0.
        /// </summary>
        private static int GetBlocksCount(int length)
        {
            return (length + BlockSize - 1) / BlockSize;
        }

        /// <summary>
        /// Adds the count byte: 10 bytes gives 2 * 8 + 1 = 17.
        /// </summary>
        public static int GetEncryptedSize(int length)
        {
            return (GetBlocksCount(length) * BlockSize) + 1;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Expects plaintext from index 1 with room for whole blocks; tail bytes up to the boundary
        /// are encrypted as they stand. The overload below leaves them zero. Byte 0 receives the
        /// count, and the framed length is returned.
        /// </summary>
        public static int EncryptMessage(ref byte[] message, int length)
        {
            var blocksCount = GetBlocksCount(length);
            message[0] = (byte)blocksCount;

            for (var block = 0; block < blocksCount; block++)
                EncryptBlock(ref message, (BlockSize * block) + 1);

            return (blocksCount * BlockSize) + 1;
        }

        public static byte[] EncryptMessage(byte[] message)
        {
            var encryptedMessage = new byte[GetEncryptedSize(message.Length)];
            Array.Copy(message, 0, encryptedMessage, 1, message.Length);
            EncryptMessage(ref encryptedMessage, message.Length);
            return encryptedMessage;
        }

        byte[] ICipher.EncryptMessage(byte[] message)
        {
            return EncryptMessage(message);
        }

        private static int DecryptMessage(byte[] message, int index, byte blocksCount)
        {
            for (var block = 0; block < blocksCount; block++)
                DecryptBlock(message, (BlockSize * block) + index);

            return blocksCount * BlockSize;
        }

        /// <summary>
        /// Decrypts the number of 8-byte blocks named in byte 0; the result keeps the padding, so a
        /// 10-byte message comes back as 16 bytes.
        /// </summary>
        public static byte[] DecryptMessage(byte[] message)
        {
            var blocksCount = message[0];
            var decryptedMessage = new byte[blocksCount * BlockSize];
            Array.Copy(message, 1, decryptedMessage, 0, decryptedMessage.Length);
            DecryptMessage(decryptedMessage, 0, blocksCount);
            return decryptedMessage;
        }

        byte[] ICipher.DecryptMessage(byte[] message)
        {
            return _noCipher.DecryptMessage(message);
        }

        #endregion
        public int GetLengthOfFixedPartOfEncryptedMessage(int lengthOfFixedPartOfDecryptedMessage)
        {
            return _noCipher.GetLengthOfFixedPartOfEncryptedMessage(lengthOfFixedPartOfDecryptedMessage);
        }

        public int GetLengthOfRemainingPartOfEncryptedMessage(byte[] fixedPartOfEncryptedMessage, Func<byte[], int> providerOfLengthOfRemainingPartOfDecryptedMessage)
        {
            return _noCipher.GetLengthOfRemainingPartOfEncryptedMessage(fixedPartOfEncryptedMessage, providerOfLengthOfRemainingPartOfDecryptedMessage);
        }
    }
}
