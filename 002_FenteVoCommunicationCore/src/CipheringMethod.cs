/*
 * Selects between the Blowfish and AES message ciphers.
 */
namespace FenteVo.Communication.Core
{
    public enum CipheringMethod
    {
        Blowfish,
        Aes
    }
}
