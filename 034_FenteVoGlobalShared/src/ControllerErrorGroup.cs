namespace FenteVo.GlobalShared
{
    /// <summary>
    /// Controller errors that callers handle alike.
    /// </summary>
    public static class ControllerErrorGroup
    {
        /// <summary>
        /// The requested communication object does not exist (in the controller, or in the archive, which answers
        /// an object it does not hold as an invalid message object).
        /// </summary>
        public static readonly ControllerError[] ObjectNotFound =
        {
            ControllerError.NonExistingCommunicationObject,
            ControllerError.ArchiveNotFoundCommObjectNotExisting,
            ControllerError.InvalidMessageObject
        };
    }

    /// <summary>
    /// Controller error values that the communication server gives beside the controller's own codes.
    /// </summary>
    public static class ControllerErrorEnhanced
    {
        /// <summary>
        /// Stands for a code that is no member of <see cref="ControllerError"/>.
        /// </summary>
        public const ControllerError ArgumentOutOfRange = ControllerError.Unknown;
    }
}
