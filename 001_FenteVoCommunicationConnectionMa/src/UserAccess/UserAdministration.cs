/*
 * Encodes one user administration request as the 17-byte block that UserAccessManager writes to
 * the controller. Byte 0 holds the user ID in its high nibble and the request type in its low
 * nibble, so user 3 with ResetUserPassword (1) gives 0x31. The remaining bytes carry the
 * access-rights byte or up to 16 ASCII name bytes, and the user ID is checked per request before
 * returning.
 */
using System;
using FenteVo.Cooperation;
using System.Collections;
using System.Text;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    internal class UserAdministration
    {
        public byte[] ToBytes()
        {
            // A null UserIdentifier makes every lifted comparison false and is encoded as 0. IDs
            // of 8 and above are invalid except for ResetAllPasswords, which clears the flag.
            var userIdentifierIsInvalid = UserIdentifier >= UserAccessManager.SupportedUserCount;
            var bytes = new byte[17];
            bytes[0] = (byte)((UserIdentifier ?? 0) << 4 | (byte)RequestType);
            switch (RequestType)
            {
                case Request.AccessRights:
                    userIdentifierIsInvalid |= UserIdentifier < 1; // administrator is not included in access rights
                    if (AccessRights == null || AccessRights.Length != UserAccessManager.SupportedAccessRightsLength)
                    {
                        throw new InvalidOperationException("Invalid access rights.");
                    }

                    bytes[1] = BitsOperator.ToByteArray(AccessRights)[0];
                    break;

                case Request.ResetUserPassword:
                    userIdentifierIsInvalid |= UserIdentifier < 1; // administrator can be reset only with ResetAllPasswords
                    break;

                case Request.ResetAllPasswords:
                    // Intentionally do not check userIdentifier == 0.
                    userIdentifierIsInvalid = false;
                    break;

                case Request.SetName:
                    var userNameInBytes = Encoding.ASCII.GetBytes(UserName);
                    // Longer names are cut at 16 bytes; shorter ones leave the array's zero
                    // padding.
                    Buffer.BlockCopy(userNameInBytes, 0, bytes, 1, Math.Min(16, userNameInBytes.Length));
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (userIdentifierIsInvalid)
            {
                throw new InvalidOperationException($"Invalid user {UserIdentifier} for this request.");
            }

            return bytes;
        }

        public BitArray AccessRights { get; set; }

        public Request RequestType { get; set; }

        public byte? UserIdentifier { get; set; }

        public string UserName { get; set; }

        public enum Request
        {
            AccessRights,
            ResetUserPassword,
            ResetAllPasswords,
            SetName,
        }
    }
}
