using FenteVo.PersistentStorage.PSClient.Properties;

namespace FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes
{
    /// <summary>
    /// A PsClient is used after Dispose.
    /// </summary>
    public class PSClientDisposedException : PSException
    {
        public PSClientDisposedException() : base(Resources.PSClientDisposedException)
        {
        }
    }
}
