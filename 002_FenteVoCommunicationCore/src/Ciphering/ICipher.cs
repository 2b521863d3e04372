/*
 * Contract for the ciphers: whole-message encryption and decryption plus encrypted-length queries,
 * so a reader can size an incoming message in two steps.
 */
namespace FenteVo.Communication.Core.Ciphering
{
    interface ICipher : IEncryptedMessageInfo
    {
        byte[] EncryptMessage(byte[] message);

        byte[] DecryptMessage(byte[] message);
    }

    interface IEncryptedMessageInfo
    {
        int GetLengthOfFixedPartOfEncryptedMessage(int lengthOfFixedPartOfDecryptedMessage);
        int GetLengthOfRemainingPartOfEncryptedMessage(byte[] fixedPartOfEncryptedMessage, System.Func<byte[], int> providerOfLengthOfRemainingPartOfDecryptedMessage);
    }
}
