// Stand-in controller (see Controller.cs): one connection to it. A serial line reaches the
// controller itself; a TCP connection reaches it through its Ethernet module, which answers its
// version to a read of object 0 (bit 15 set for AES), negotiates the cipher (Blowfish from the
// client, or AES after an ECDH key exchange), checks the access code (a module without one asks
// for none) and states its message lengths before any controller object is served. Frames are
// 002's own message classes.
namespace FenteVo.ControllerStandIn
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using FenteVo.Communication.Core;
    using FenteVo.Communication.Core.Ciphering;
    using FenteVo.Controller.Common;
    using FenteVo.Cooperation;
    using FenteVo.GlobalShared;
    using Org.BouncyCastle.Asn1.Sec;
    using Org.BouncyCastle.Crypto.Agreement;
    using Org.BouncyCastle.Crypto.Generators;
    using Org.BouncyCastle.Crypto.Parameters;
    using Org.BouncyCastle.Security;

    using C = FenteVo.Controller.Common.CommunicationObject;

    internal class Session
    {
        public Session(int blockLength)
        {
            BlockLength = blockLength;
        }

        public int BlockLength { get; }
        public byte[] PendingRead { get; set; }
        public int ReadBlock { get; set; }
        public List<byte> BlockWrite { get; } = new List<byte>();
        public byte[] Nonce { get; protected set; } = new byte[0];
        public int SetpointWritesSeen { get; set; }

        /// <summary>
        /// The objects that the connection itself answers, or null for the controller's.
        /// </summary>
        public virtual byte[] Read(C communicationObject)
        {
            if (communicationObject == C.PasswordForWriteHash)
            {
                return Nonce = NewNonce();
            }

            return null;
        }

        /// <summary>
        /// Whether the connection itself took the write.
        /// </summary>
        public virtual bool Write(C communicationObject, byte[] data) => false;

        protected static byte[] NewNonce()
        {
            var nonce = new byte[32];
            new RNGCryptoServiceProvider().GetBytes(nonce);
            return nonce;
        }

        internal static byte[] ReadBytes(Stream stream, int length)
        {
            var result = new byte[length];
            for (int offset = 0; offset < length;)
            {
                var count = stream.Read(result, offset, length - offset);
                if (count <= 0)
                {
                    throw new EndOfStreamException();
                }

                offset += count;
            }

            return result;
        }
    }

    internal class EthernetSession : Session
    {
        private const ushort ModuleVersion = 3;
        private const ushort MaxServerToClientDataLength = 1000;
        private const ushort MaxClientToServerDataLength = 499;
        private static readonly ECDomainParameters Domain = CreateDomain();

        private readonly StandIn _standIn;
        private readonly Stream _stream;
        private Cipher _cipher = Cipher.None;
        private bool _accessGranted;
        private ECPrivateKeyParameters _privateKey;
        private Aes _aes;

        private enum Cipher { None, Blowfish, Aligned, Aes }

        public EthernetSession(StandIn standIn, Stream stream) : base(MaxServerToClientDataLength)
        {
            _standIn = standIn;
            _stream = stream;
            _accessGranted = string.IsNullOrEmpty(standIn.AccessCode);
        }

        /// <summary>
        /// Answers requests until the client closes the connection. Behind a relay the first
        /// message names the gateway (in Airgate framing), and a wrong name ends the connection.
        /// </summary>
        public void Serve()
        {
            if (_standIn.AirgateId != null && !ConnectGateway())
            {
                return;
            }

            while (true)
            {
                var request = EthernetMessage.Load(ReadFrame());
                var replyParameters = _standIn.Controller.Answer(request, this);
                var reply = new EthernetMessage(replyParameters, request.Identifier).Save();
                if (_cipher == Cipher.Aligned || _cipher == Cipher.Aes)
                {
                    reply = new NoCipherAligned(16).EncryptMessage(reply);
                    if (_cipher == Cipher.Aes)
                    {
                        reply = new[] { reply[0] }.Concat(Crypt(reply.Skip(1).ToArray(), true)).ToArray();
                    }
                }

                _stream.Write(reply, 0, reply.Length);
                if (_cipher == Cipher.None && request.CommunicationObject.Number == 0)
                {
                    _cipher = _standIn.Aes ? Cipher.Aligned : Cipher.Blowfish;
                }
                else if (_cipher == Cipher.Aligned && _aes != null)
                {
                    _cipher = Cipher.Aes;
                }
            }
        }

        private bool ConnectGateway()
        {
            var head = ReadBytes(_stream, 3);
            var request = AirgateMessage.Load(head.Concat(ReadBytes(_stream, BitConverter.ToUInt16(head, 1) + AirgateMessage.FixedLength - 3)).ToArray());
            var known = request.CommunicationObject == C.AirgateName && Encoding.ASCII.GetString(request.Data).TrimEnd('\0') == _standIn.AirgateId;
            var reply = new Message.Parameters
            {
                MessageType = Message.Type.ServerToClient,
                MessageOperation = known ? Message.Operation.Acknowledgment : Message.Operation.Error,
                CommunicationObject = request.CommunicationObject,
                Data = known ? null : BitConverter.GetBytes((uint)ControllerError.NoConnection),
            };
            var bytes = new AirgateMessage(reply, request.Identifier).Save();
            _stream.Write(bytes, 0, bytes.Length);
            return known;
        }

        private byte[] ReadFrame()
        {
            if (_cipher == Cipher.None)
            {
                var head = ReadBytes(_stream, EthernetMessage.FixedLength);
                return head.Concat(ReadBytes(_stream, EthernetMessage.GetDataLength(head))).ToArray();
            }

            var blocks = ReadBytes(_stream, 1)[0];
            var body = ReadBytes(_stream, blocks * (_cipher == Cipher.Blowfish ? 8 : 16));
            var frame = _cipher == Cipher.Blowfish ? BlowfishCipher.DecryptMessage(new[] { blocks }.Concat(body).ToArray())
                : _cipher == Cipher.Aligned ? body : Crypt(body, false);
            return frame.Take(EthernetMessage.GetDataLength(frame) + EthernetMessage.FixedLength).ToArray();
        }

        public override byte[] Read(C communicationObject)
        {
            if (communicationObject.Number == 0)
            {
                return BitConverter.GetBytes((ushort)(ModuleVersion | (_standIn.Aes ? 0x8000 : 0)));
            }

            if (communicationObject == C.EcdhPublicKey && _standIn.Aes)
            {
                var generator = new ECKeyPairGenerator();
                generator.Init(new ECKeyGenerationParameters(Domain, new SecureRandom()));
                var pair = generator.GenerateKeyPair();
                _privateKey = (ECPrivateKeyParameters)pair.Private;
                return new byte[4].Concat(((ECPublicKeyParameters)pair.Public).Q.GetEncoded()).ToArray();
            }

            if (communicationObject == C.VerifyAccessHash)
            {
                return Nonce = NewNonce();
            }

            if (!_accessGranted)
            {
                throw new ConnectionException(ControllerError.AccessCodeIsNotValid, communicationObject);
            }

            if (communicationObject == C.MaxMessageDataLengths)
            {
                return new byte[] { 1 }.Concat(BitConverter.GetBytes(MaxServerToClientDataLength)).Concat(BitConverter.GetBytes(MaxClientToServerDataLength)).ToArray();
            }

            return base.Read(communicationObject);
        }

        public override bool Write(C communicationObject, byte[] data)
        {
            if (communicationObject == C.EcdhPublicKey && _privateKey != null)
            {
                var agreement = new ECDHBasicAgreement();
                agreement.Init(_privateKey);
                var secret = agreement.CalculateAgreement(new ECPublicKeyParameters(Domain.Curve.DecodePoint(data.Skip(1).Take(data[0]).ToArray()), Domain)).ToByteArrayUnsigned();
                var key = new HMACSHA256(Encoding.UTF8.GetBytes(_standIn.AccessCode)).ComputeHash(secret);
                _aes = System.Security.Cryptography.Aes.Create();
                _aes.Padding = PaddingMode.Zeros;
                _aes.Key = key;
                _aes.IV = new HMACSHA256(Encoding.UTF8.GetBytes(_standIn.AccessCode)).ComputeHash(key).Take(16).ToArray();
                return true;
            }

            if (communicationObject == C.VerifyAccessHash || communicationObject == C.VerifyAccess)
            {
                _accessGranted = communicationObject == C.VerifyAccessHash
                    ? Nonce.Length > 0 && Security.GetHashedCredentials(Nonce, _standIn.AccessCode).SequenceEqual(data)
                    : _standIn.AccessCode.ToByteArray(16).SequenceEqual(data);
                return _accessGranted ? true : throw new ConnectionException(ControllerError.AccessCodeIsNotValid, communicationObject);
            }

            return !_accessGranted ? throw new ConnectionException(ControllerError.AccessCodeIsNotValid, communicationObject) : base.Write(communicationObject, data);
        }

        /// <summary>
        /// AES-CBC on one message; each message, either way, chains from the last block before it.
        /// </summary>
        private byte[] Crypt(byte[] data, bool encrypt)
        {
            var transform = encrypt ? _aes.CreateEncryptor() : _aes.CreateDecryptor();
            var result = transform.TransformFinalBlock(data, 0, data.Length);
            _aes.IV = (encrypt ? result : data).Skip(data.Length - 16).ToArray();
            return result;
        }

        private static ECDomainParameters CreateDomain()
        {
            var curve = SecNamedCurves.GetByName("secp256r1");
            return new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H, curve.GetSeed());
        }
    }
}
