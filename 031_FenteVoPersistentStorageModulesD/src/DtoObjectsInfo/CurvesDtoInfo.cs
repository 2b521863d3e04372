/*
 * Keys for curve items: the name and the curve type.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class CurvesDtoInfo
    {
        public const string Name = "Name";
        public const string CurveType = "CurveType";
    }
}
