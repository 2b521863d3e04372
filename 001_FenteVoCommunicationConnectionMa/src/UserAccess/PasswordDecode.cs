/*
 * Reads the controller's password-decode value as an unsigned 32-bit number, preferring the
 * current communication object and falling back to the legacy one.
 */
using System.Linq;
using FenteVo.Communication.Core;
using FenteVo.Controller.Common;
using FenteVo.Controller.DataTypes;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    public static class PasswordDecode
    {
        private const ControllerError ExpectedError = ControllerError.ObjectNotAccessible;

        public static Unsigned32 ReadPasswordDecode(IComObjectProvider connection)
        {
            // An ObjectNotAccessible error on the newer object counts as absent, so the legacy
            // object is tried next.
            byte[] bytes = connection.ReadObjectIfExists(CommunicationObject.PasswordDecode, ExpectedError) ??
                           connection.ReadObjectIfExists(CommunicationObject.PasswordDecodeLegacy);

            // Null tells callers that neither object returned data.
            if (bytes == null) { return null; }

            var result = new Unsigned32();

            result.ReadValue(bytes);

            return result;
        }

        public static bool IsSupported(IComObjectProvider connection)
        {
            // Returns true when either the current or the legacy object exists.
            return RelatedComObjects.Any(connection.DoesObjectExist);
        }

        public static readonly CommunicationObject[] RelatedComObjects =
        new[]
        {
            CommunicationObject.PasswordDecode, CommunicationObject.PasswordDecodeLegacy
        };
        }
}
