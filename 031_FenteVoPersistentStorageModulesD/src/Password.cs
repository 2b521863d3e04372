/*
 * Holds a password string in a byte buffer encrypted in place with ProtectedMemory, decrypting it
 * only briefly when Data, ToString or Equals need the plain value and encrypting it again
 * afterwards. The constructor pads the UTF-16 bytes with zeros to a multiple of 16, the block size
 * ProtectedMemory requires, and Dispose or the finalizer zeroes the buffer.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    /// <summary>
    /// Class for data encrypting
    /// </summary>
    public class Password : IDisposable
    {
        /// <summary>
        /// Multiple with which must be encrypt DataLength
        /// </summary>
        public const int BlockDataMultiple = 16;

        private bool _disposed;
        private readonly byte[] _data;
        /// <summary>
        /// Length of visible data
        /// </summary>
        public readonly int DataLength;

        /// <summary>
        /// Length of visible text
        /// </summary>
        public readonly int TextLength;

        /// <summary>
        /// Return unencrypt visible data
        /// </summary>
        public byte[] Data
        {
            get
            {
                Unprotect();
                // Only the first DataLength bytes are returned, dropping the zero padding; the
                // returned copy stays plain after _data is protected again.
                var visibleData = new byte[DataLength];
                Array.Copy(_data, visibleData, visibleData.Length);
                Protect();
                return visibleData;
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="password"></param>
        public Password(string password)
        {
            // Insert data to encrypting array and fill rest of array by null
            var visibleData = Encoding.Unicode.GetBytes(password);
            DataLength = visibleData.Length;
            TextLength = password.Length;

            // Rounds up to the next multiple of 16: for "abc" the 6 UTF-16 bytes give 6 + 16 - 6 =
            // 16; an 8-character password gives 16 bytes and stays 16.
            var inputByteArrayLength = visibleData.Length % BlockDataMultiple == 0
                                           ? visibleData.Length
                                           : visibleData.Length + BlockDataMultiple - visibleData.Length % BlockDataMultiple;
            // An empty password gives 0 bytes, which passes the modulo test unchanged, so one
            // 16-byte block is used instead.
            if (visibleData.Length == 0)
            {
                inputByteArrayLength = BlockDataMultiple;
            }
            _data = new byte[inputByteArrayLength];
            Array.Clear(_data, 0, _data.Length);
            Array.Copy(visibleData, _data, visibleData.Length);
            Protect();
        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~Password()
        {
            Dispose();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (!_disposed)
            {
                if (_data != null)
                {
                    // Clears the buffer so its bytes do not stay in memory; the flag makes a
                    // second call do nothing.
                    Array.Clear(_data, 0, _data.Length);
                }
                GC.SuppressFinalize(this);
                _disposed = true;
            }
        }

        private string GetPassword()
        {
            try
            {
                Unprotect();
                // Decodes the whole padded buffer and cuts it to TextLength characters, removing
                // the zero characters that came from the padding.
                return Encoding.Unicode.GetString(_data).Substring(0, TextLength);
            }
            finally
            {
                Protect();
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return GetPassword();
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // Compares decrypted text, so any object whose ToString yields the same string counts
            // as equal.
            return obj != null && ToString() == obj.ToString();
        }
        
        /// <inheritdoc />
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private void Protect()
        {
            // Protect and Unprotect use the same CrossProcess scope, which lets any process
            // unprotect the buffer.
            ProtectedMemory.Protect(_data, MemoryProtectionScope.CrossProcess);
        }

        private void Unprotect()
        {
            ProtectedMemory.Unprotect(_data, MemoryProtectionScope.CrossProcess);
        }
    }
}
