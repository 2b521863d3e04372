/*
 * String keys for controller groups, each value equal to its member name, including a
 * ControllerGroup key.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ControllerGroupInfo
    {
        public const string ControllerGroup = "ControllerGroup";
        public const string Name = "Name";
        public const string Groups = "Groups";
        public const string Controllers = "Controllers";
        public const string MyVersion = "MyVersion";
    }
}
