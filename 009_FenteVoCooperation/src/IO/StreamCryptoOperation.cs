using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace FenteVo.Cooperation.IO
{
    /// <summary>
    /// Represents a crypto operation over a stream.
    /// </summary>
    public abstract class StreamCryptoOperation
    {

        /// <summary>
        /// Gets a passwords for DES cryptograph.
        /// </summary>
        public static readonly byte[] DesKey = new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// Gets a passwords for DES cryptograph.
        /// </summary>
        public static readonly byte[] DesIV = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

        /// <summary>
        /// Performs a crypto over a given stream.
        /// </summary>
        /// <param name="stream">A stream to crypt.</param>
        /// <param name="encrypt">True = encrypt, false = decrypt.</param>
        public static void CryptoOperation(Stream stream, bool encrypt) {
            // The whole content is held in memory; its length must fit in an int array.
            byte[] streamBytes = new byte[stream.Length];

            stream.Position = 0;
            stream.Read(streamBytes, 0, streamBytes.Length);
            // The stream is emptied and overwritten in place with the result, so it must be
            // readable, seekable and writable.
            stream.SetLength(0);
            DES cryptor = new DESCryptoServiceProvider();
            CryptoStream cryptoBuffer;

            if (encrypt) {
                // leaveOpen is true, so Close below flushes the final padded block but keeps the
                // caller's stream open. With PKCS7 padding, 10 input bytes become 16 bytes (two
                // 8-byte DES blocks).
                cryptoBuffer = new CryptoStream(stream, cryptor.CreateEncryptor(DesKey, DesIV), CryptoStreamMode.Write, true);
                cryptoBuffer.Write(streamBytes, 0, streamBytes.Length);
            } else {
                cryptoBuffer = new CryptoStream(new MemoryStream(streamBytes), cryptor.CreateDecryptor(DesKey, DesIV), CryptoStreamMode.Read);
                // Decryption reads from a copy of the original bytes, so writing into the
                // truncated stream does not disturb the input.
                cryptoBuffer.CopyTo(stream);
            }

            cryptoBuffer.Close();
        }
    }
}
