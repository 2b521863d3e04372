/*
 * Holds setting item id names; EnableAlternative is the only one.
 */
namespace FenteVo.PersistentStorageModules.Dto
{
    public struct SettingsItems
    {
        public const string EnableAlternative = "EnableAlternative";
    }
}
