/*
 * Keys matching the six Fd properties of the IDtoFd interfaces, plus DataPasswords. Its value
 * begins with a lower-case d, unlike its member name.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class InterfacesInfo
    {
        public const string DtoFdDataVersion = "DtoFdDataVersion";
        public const string FdLanguageLcid = "FdLanguageLcid";
        public const string DataPasswords = "dataPasswords";
        public const string FdFileName = "FdFileName";
        public const string FdDateModified = "FdDateModified";
        public const string FdDateCreated = "FdDateCreated";
        public const string FdFileSystemPath = "FdFileSystemPath";
    }
}
