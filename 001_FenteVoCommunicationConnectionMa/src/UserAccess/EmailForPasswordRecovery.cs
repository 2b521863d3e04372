/*
 * Reads, writes and probes the controller's password-recovery e-mail address, which is stored as a
 * UTF-8 HugeString object.
 */
using System.Text;
using FenteVo.Controller.Common;
using FenteVo.Controller.DataTypes;
using FenteVo.Cooperation;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
    internal static class EmailForPasswordRecovery
    {
        //HugeStrings are encoded in UTF-8
        static readonly Encoding Encoding = Encoding.UTF8;

        internal static string ReadFromController(IComObjectProvider controllerConnection)
        {
            // Raw object bytes are decoded as UTF-8 and trimmed at the null terminator that pads
            // the fixed-size object.
            return Encoding.GetString(controllerConnection.ReadObject(CommunicationObject.EmailAddressForPasswordRecovery)).TrimNullTerminated();
        }

        internal static void WriteToController(string newAddress, IComObjectProvider controllerConnection)
        {
            // HugeString.Parse produces the encoded byte layout that is sent unchanged as the
            // object data.
            var emailForPasswordReset = HugeString.Parse(newAddress, Encoding);
            controllerConnection.WriteObject(CommunicationObject.EmailAddressForPasswordRecovery, emailForPasswordReset.Data);
        }

        internal static bool IsSupportedByController(IComObjectProvider controllerConnection)
        {
            return controllerConnection.DoesObjectExist(CommunicationObject.EmailAddressForPasswordRecovery);
        }
    }
}
