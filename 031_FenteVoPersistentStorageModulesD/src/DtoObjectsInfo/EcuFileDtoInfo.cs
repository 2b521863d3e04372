/*
 * Eight string keys for an ECU file item, each equal to its member name. Inside this class the
 * name EcuFileFormat means the constant, so the EcuFileFormat enum must be qualified with its
 * namespace there.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class EcuFileDtoInfo
    {
        public const string EcuName = "EcuName";
        public const string EcuDescription = "EcuDescription";
        public const string EcuFileFormat = "EcuFileFormat";
        public const string EcuType = "EcuType";
        public const string BusType = "BusType";
        public const string Protocol = "Protocol";
        public const string EcuModules = "EcuModules";
        public const string EcuFileNameWoutExtension = "EcuFileNameWoutExtension";
    }
}
