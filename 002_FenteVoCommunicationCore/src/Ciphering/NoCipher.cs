/*
 * Pass-through cipher: messages and lengths come back unchanged.
 */
using System;

namespace FenteVo.Communication.Core.Ciphering
{
    class NoCipher : ICipher
    {
        public byte[] EncryptMessage(byte[] message)
        {
            return message;
        }

        public byte[] DecryptMessage(byte[] message)
        {
            return message;
        }

        public int GetLengthOfFixedPartOfEncryptedMessage(int lengthOfFixedPartOfDecryptedMessage)
        {
            return lengthOfFixedPartOfDecryptedMessage;
        }

        /// <summary>
        /// The fixed part is already plaintext, so the provider reads the remaining length from it
        /// directly.
        /// </summary>
        public int GetLengthOfRemainingPartOfEncryptedMessage(byte[] fixedPartOfEncryptedMessage, Func<byte[], int> providerOfLengthOfRemainingPartOfDecryptedMessage)
        {
            return providerOfLengthOfRemainingPartOfDecryptedMessage(fixedPartOfEncryptedMessage);
        }
    }
}
