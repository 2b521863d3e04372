using FenteVo.PersistentStorage.PSClient.Properties;

namespace FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes
{
    /// <summary>
    /// An enum value (e.g. a CoreObjectType) that the client has no DTO type for.
    /// </summary>
    public class EnumException : PSException
    {
        public EnumException(object value) : base(string.Format(Resources.EnumException, value))
        {
        }
    }
}
