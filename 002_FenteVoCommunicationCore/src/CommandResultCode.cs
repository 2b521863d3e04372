/*
 * Outcomes a controller command reports, from acceptance to errors.
 */
namespace FenteVo.Communication.Core
{
    public enum CommandResultCode
    {
        Accepted,
        InvalidArgument,
        NotAccepted,
        UnknownCommand,
        CommunicationError,
        VerificationError,
        NotAvailable
    }
}
