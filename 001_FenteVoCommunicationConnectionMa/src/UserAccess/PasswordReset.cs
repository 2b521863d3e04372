/*
 * Handles the two steps of lost-password reset. Request data read from the controller is checked
 * and returned as Base64 text for transfer. The response text is decoded, checked again and
 * written back to the same PasswordReset object.
 */
using FenteVo.Communication.Core;
using FenteVo.Controller.Common;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;
using System;
using FenteVo.Cooperation;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    static class PasswordReset
    {
        internal static string RequestDataFromController(IComObjectProvider controllerConnection)
        {
            var data = controllerConnection.ReadObject(CommunicationObject.PasswordReset);

            // The first byte is a format version, and only version 0 is accepted.
            ValidateVersion(data[0]);

            // The expected request size is 18 bytes, plus the HugeString type length, plus the
            // full size of the recovery e-mail object; any other length is rejected.
            if (data.Length != 18 + DataTypeDescription.DataTypeLength(DataTypeIdentifier.HugeString) + CommunicationObject.EmailAddressForPasswordRecovery.Size)
            {
                throw new ConnectionException(InternalError.PasswordResetReceivedDataMismatch);
            }

            return Convert.ToBase64String(data);
        }

        internal static void ResetLostPassword(string passwordResetData,
                                               IComObjectProvider controllerConnection)
        {
            byte[] data;
            try
            {
                // Malformed Base64 is reported as the same data-mismatch error used for wrong
                // lengths.
                data = Convert.FromBase64String(passwordResetData);
            }
            catch (FormatException)
            {
                throw new ConnectionException(InternalError.PasswordResetReceivedDataMismatch);
            }

            ValidateVersion(data[0]);

            // The response must be exactly 257 bytes: one version byte followed by 16 × 16 bytes
            // of payload.
            if (data.Length != 1 + (16 * 16))
            {
                throw new ConnectionException(InternalError.PasswordResetReceivedDataMismatch);
            }

            controllerConnection.WriteObject(CommunicationObject.PasswordReset, data);
        }

        /// <summary>
        /// Because the version is a byte, rejecting values above 0 means only 0 passes.
        /// </summary>
        private static void ValidateVersion(byte version)
        {
            if (version > 0)
            {
                throw new ConnectionException(InternalError.PasswordResetReceivedDataVersionMismatch);
            }
        }
    }
}
