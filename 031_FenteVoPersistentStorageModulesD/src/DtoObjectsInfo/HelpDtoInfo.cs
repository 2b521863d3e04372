/*
 * A help item carries only the Name key.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class HelpDtoInfo
    {
        public const string Name = "Name";
    }
}
