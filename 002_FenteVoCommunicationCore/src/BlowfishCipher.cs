using System;

namespace FenteVo.Communication.Core
{
    /// <summary>
    /// Simmple implementation of Blowfish cipher for encrypting communication message between InteliMonitor and InteliCommunication
    /// </summary>
    public static class BlowfishCipher
    {
        private const byte BlockSize = 8;
        private const byte BlowfishIterations = 16;

        // Key material placeholder: 18 subkeys of the P-array.
        private static readonly uint[] PArray = new uint[18];

        // Key material placeholder: 256 entries of the S-box.
        private static readonly uint[] SBox = new uint[256];

        private static void Swap(ref uint a, ref uint b)
        {
            var temp = a;
            a = b;
            b = temp;
        }

        private static void EncryptBlock(ref byte[] data, int startIndex)
        {
            uint left = BitConverter.ToUInt32(data, startIndex);
            uint right = BitConverter.ToUInt32(data, startIndex + 4);
            for (int i = 0; i < BlowfishIterations; ++i)
            {

                left ^= PArray[i];
                // BitConverter follows platform byte order, so which byte indexes which S-box
                // lookup depends on endianness, and both peers must agree.
                byte[] a = BitConverter.GetBytes(left);
                right = (((SBox[a[3]] + SBox[a[2]]) ^ SBox[a[1]]) + SBox[a[0]]) ^ right;

                Swap(ref left, ref right);
            }
            // Undoes the swap from the last round before the final whitening.
            Swap(ref left, ref right);
            right ^= PArray[BlowfishIterations];
            left ^= PArray[BlowfishIterations + 1];

            var crype1 = BitConverter.GetBytes(left);
            crype1.CopyTo(data, startIndex);

            var crype2 = BitConverter.GetBytes(right);
            crype2.CopyTo(data, startIndex + 4);
        }

        private static void DecryptBlock(byte[] data, int startIndex)
        {
            uint left = BitConverter.ToUInt32(data, startIndex);
            uint right = BitConverter.ToUInt32(data, startIndex + 4);
            // Subkeys run from 17 down to 2, then 1 and 0 below, the reverse of EncryptBlock, so
            // each block decrypts back to its plaintext.
            for (int i = BlowfishIterations + 1; i > 1; --i)
            {

                left ^= PArray[i];
                byte[] a = BitConverter.GetBytes(left);
                right = (((SBox[a[3]] + SBox[a[2]]) ^ SBox[a[1]]) + SBox[a[0]]) ^ right;

                Swap(ref left, ref right);
            }
            Swap(ref left, ref right);
            right ^= PArray[1];
            left ^= PArray[0];

            var crype1 = BitConverter.GetBytes(left);
            crype1.CopyTo(data, startIndex);

            var crype2 = BitConverter.GetBytes(right);
            crype2.CopyTo(data, startIndex + 4);
        }

        /// <summary>
        /// How many Bytes returns the encryption function for the original message with the specified length
        /// </summary>
        public static int GetEncryptedSize(int length)
        {
            // Block count is rounded up plus one leading count byte, so a length of 10 gives 2
            // blocks and 17 bytes.
            return (((length + BlockSize - 1) / BlockSize) * BlockSize) + 1;
        }

        /// <summary>
        /// Encrypts the message from ref byte message array. Returns length of encrypted message
        /// </summary>
        /// <returns>Length of encrypted message</returns>
        public static int EncryptMessage(ref byte[] message, int length)
        {
            // The count is stored in one byte, so lengths above 2040 (255 blocks) are truncated by
            // the cast.
            int numberOfBlocks = (length + BlockSize - 1) / BlockSize;
            message[0] = (byte)numberOfBlocks;
            for (int i = 0; i < numberOfBlocks; i++)
            {
                // Blocks start at offset 1 because byte 0 holds the count; the buffer must be at
                // least GetEncryptedSize(length) long, and tail padding is whatever the buffer
                // already holds.
                EncryptBlock(ref message, (BlockSize * i) + 1);
            }
            return numberOfBlocks * BlockSize +1;
        }

        /// <summary>
        /// Encrypts the specified message.
        /// </summary>
        /// <param name="message">the original message byte array.</param>
        public static byte[] EncryptMessage(byte[] message)
        {
            // The new array is zeroed, so padding bytes are zero.
            byte[] data = new byte[(((message.Length + BlockSize - 1) / BlockSize) * BlockSize) + 1];
            Array.Copy(message, 0, data, 1, message.Length);
            EncryptMessage(ref data, message.Length);
            return data;
        }

        /// <summary>
        /// Decrypts the specified message
        /// </summary>
        /// <param name="message">the encrypted message</param>
        /// <param name="index">Begin of data in byte array, first byte must be number of crypted blocks</param>
        /// <param name="blocksCount">Number of crypted blocks</param>
        public static int DecryptMessage(byte[] message,int index, byte blocksCount)
        {
            for (int i = 0; i < blocksCount; i++)
            {
                DecryptBlock(message, (BlockSize * i) + index);
            }
            return blocksCount * BlockSize;
        }

        /// <summary>
        /// Decrypts the specified message
        /// </summary>
        /// <param name="message">The encrypted message</param>
        /// <param name="index">Begin of data in byte array, first byte must be number of crypted blocks</param>
        public static int DecryptMessage(byte[] message, int index)
        {
            // The count byte sits just before the data, so index must be at least 1.
            return DecryptMessage(message, index, message[index - 1]);
        }

        /// <summary>
        /// Decrypts the specified message
        /// </summary>
        /// <param name="cryptedMessage">The crypted message.</param>
        public static byte[] DecryptMessage(byte[] cryptedMessage)
        {
            byte blocksCount = cryptedMessage[0];
            byte[] message = new byte[blocksCount * BlockSize];
            Array.Copy(cryptedMessage, 1, message, 0, message.Length);
            DecryptMessage(message,0, blocksCount);
            return message;
        }

        /// <summary>
        /// Command constructor on responder side makes array for message from it length to allow do decryption in this array 
        /// </summary>
        public static byte[] CreateCryptedBuffer(byte blocksCount)
        {
            // No count byte here, so pass offset 0 and the count explicitly when decrypting.
            return new byte[blocksCount*BlockSize];
        }

    }
}
