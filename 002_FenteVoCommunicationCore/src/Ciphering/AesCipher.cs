/*
 * Encrypts messages with AES after an elliptic-curve Diffie-Hellman exchange on secp256r1. The
 * constructor generates a fresh key pair, agrees a shared secret with the peer's key and exposes
 * its own public key. DeriveSecret must then run to turn that secret and an access code into the
 * AES key and IV. Ciphertexts are framed by NoCipherAligned with a block-count byte, and the IV
 * advances after every message, so both sides must process messages in the same order.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using FenteVo.Cooperation;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

namespace FenteVo.Communication.Core.Ciphering
{
    class AesCipher : ICipher
    {
        /// <summary>
        /// Adds the block-count byte for 16-byte blocks and answers both length queries.
        /// </summary>
        private readonly NoCipherAligned _allignator = new NoCipherAligned(BlockSize);

        private readonly X9ECParameters _curve = SecNamedCurves.GetByName("secp256r1");
        private byte[] _sharedSecret;
        /// <summary>
        /// Null until DeriveSecret runs, which must precede EncryptMessage and DecryptMessage.
        /// </summary>
        private Aes _aes;

        private const string Algorithm = "ECDH";
        public const int BlockSize = 16;

        private AsymmetricCipherKeyPair GenerateKeyPair()
        {
            var generator = new ECKeyPairGenerator(Algorithm);
            var secureRandom = new SecureRandom();
            var keyGenParams = new ECKeyGenerationParameters(new ECDomainParameters(_curve.Curve, _curve.G, _curve.N, _curve.H, _curve.GetSeed()), secureRandom);
            generator.Init(keyGenParams);
            return generator.GenerateKeyPair();
        }

        private BigInteger GenerateSharedSecret(byte[] publicKeyBytes, byte[] privateKeyBytes)
        {
            var parameters = new ECDomainParameters(_curve.Curve, _curve.G, _curve.N, _curve.H, _curve.GetSeed());
            var publicKey = new ECPublicKeyParameters(parameters.Curve.DecodePoint(publicKeyBytes), parameters);
            var privateKey = new ECPrivateKeyParameters(new BigInteger(privateKeyBytes), parameters);

            var agreement = AgreementUtilities.GetBasicAgreement(Algorithm);
            agreement.Init(privateKey);
            return agreement.CalculateAgreement(publicKey);
        }

        /// <summary>
        /// The string is the HMAC key and source is the data; the result is 32 bytes.
        /// </summary>
        private static byte[] HmacSha256(byte[] source, string key)
        {
            var hmacSha256 = new HMac(new Sha256Digest());
            hmacSha256.Init(new KeyParameter(System.Text.Encoding.UTF8.GetBytes(key)));
            var result = new byte[hmacSha256.GetMacSize()];
            hmacSha256.BlockUpdate(source, 0, source.Length);
            hmacSha256.DoFinal(result, 0);
            return result;
        }

        public AesCipher(byte[] givenPublicKey)
        {
            // The first four bytes are dropped; the rest must decode as a point on _curve.
            givenPublicKey = givenPublicKey.Skip(4).ToArray();

            var keyPair = GenerateKeyPair();
            _sharedSecret = GenerateSharedSecret(givenPublicKey, ((ECPrivateKeyParameters)keyPair.Private).D.ToByteArray()).ToByteArrayUnsigned();

            var publicKey = ((ECPublicKeyParameters)keyPair.Public).Q.GetEncoded();
            // The exposed key is one length byte followed by the encoded point, e.g. a 65-byte
            // encoding becomes 66 bytes starting with 65.
            PublicKey = new byte[publicKey.Length + 1];
            publicKey.CopyTo(PublicKey, 1);
            PublicKey[0] = (byte)publicKey.Length;
        }

        public byte[] PublicKey { get; }

        public int GetLengthOfFixedPartOfEncryptedMessage(int lengthOfFixedPartOfDecryptedMessage)
        {
            return _allignator.GetLengthOfFixedPartOfEncryptedMessage(lengthOfFixedPartOfDecryptedMessage);
        }

        public int GetLengthOfRemainingPartOfEncryptedMessage(byte[] fixedPartOfEncryptedMessage, Func<byte[], int> providerOfLengthOfRemainingPartOfDecryptedMessage)
        {
            return _allignator.GetLengthOfRemainingPartOfEncryptedMessage(fixedPartOfEncryptedMessage, providerOfLengthOfRemainingPartOfDecryptedMessage);
        }

        /// <summary>
        /// Only the first call has effect, even if a later call passes another code. The key is
        /// HMAC-SHA256 of the shared secret under the access code, 32 bytes, so AES-256. The IV is
        /// the first 16 bytes of HMAC-SHA256 of that key under the same code.
        /// </summary>
        public void DeriveSecret(string accessCode)
        {
            if (_aes == null)
            {
                var aesKey = HmacSha256(_sharedSecret, accessCode);
                var aesIv = HmacSha256(aesKey, accessCode).Take(BlockSize).ToArray();
                // AesManaged defaults to CBC; Zeros padding fills the last block with zero bytes,
                // and decryption leaves them in place.
                _aes = new AesManaged
                {
                    Padding = PaddingMode.Zeros,
                    Key = aesKey,
                    IV = aesIv
                };
            }
        }

        public byte[] EncryptMessage(byte[] message)
        {
            using (var memoryStream = new MemoryStream())
            {
                var encryptor = _aes.CreateEncryptor(_aes.Key, _aes.IV);
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(message, 0, message.Length);
                }

                var encryptedMessage = memoryStream.ToArray();
                // The last ciphertext block becomes the next IV, chaining messages. A 20-byte
                // message gives 32 encrypted bytes, framed as 33 bytes with header 2.
                _aes.IV = encryptedMessage.Skip(encryptedMessage.Length - BlockSize).ToArray();

                return _allignator.EncryptMessage(encryptedMessage);
            }
        }

        public byte[] DecryptMessage(byte[] encryptedMessage)
        {
            using (var memoryStream = new MemoryStream(_allignator.DecryptMessage(encryptedMessage)))
            {
                // The decryptor keeps the IV in force before this message. The IV then moves to
                // the message's last 16 bytes, which are its final ciphertext block.
                var encryptor = _aes.CreateDecryptor(_aes.Key, _aes.IV);
                _aes.IV = encryptedMessage.Skip(encryptedMessage.Length - BlockSize).ToArray();
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Read))
                {
                    return cryptoStream.ToArray();
                }
            }
        }
    }
}
