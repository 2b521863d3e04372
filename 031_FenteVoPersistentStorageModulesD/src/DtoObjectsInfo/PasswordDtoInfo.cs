/*
 * Three string keys for password items, each equal to its member name.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class PasswordDtoInfo
    {
        public const string UserName = "UserName";
        public const string Pass = "Pass";
        public const string PasswordIdent = "PasswordIdent";
    }
}
