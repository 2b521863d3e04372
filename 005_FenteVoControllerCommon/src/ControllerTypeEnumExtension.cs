/*
 * Gives display names for controller types from a fixed table of ControllerTypeNames entries. Both
 * public methods look the type up through GetControllerNames, which falls back to the Unknown
 * entry, and then pick the plain or official variant. The fallbacks among name variants live in
 * the ControllerTypeNames getters.
 */
using System.Linq;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Common
{
    public static class ControllerTypeEnumExtension
    {
        /// <summary>
        /// Returns Name, or OfficialName when asked: "IL3" or "IL" for IL3, and "IG 200" or "IG200"
        /// for IG200.
        /// </summary>
        public static string GetControllerName(this ControllerType type, bool officialName = false)
        {
            var names = GetControllerNames(type);

            return officialName ? names.OfficialName : names.Name;
        }

        /// <summary>
        /// IL3 gives "InteliLite 3", or "InteliLite" officially. IG200 sets no FullName, so it
        /// gives "IG 200", or "InteliGen 200" officially. ILX sets only OfficialName, so both of
        /// its full names fall back to "InteliLite 9".
        /// </summary>
        public static string GetControllerFullName(this ControllerType type, bool officialName = false)
        {
            var names = GetControllerNames(type);

            return officialName ? names.OfficialFullName : names.FullName;
        }

        /// <summary>
        /// Inside this class the name means this array, not the ControllerNames constants class of
        /// the same namespace. Lookup takes the first entry for a type, so a repeated type would
        /// hide later entries. The Unknown entry must stay, because the fallback depends on it.
        /// </summary>
        private static readonly ControllerTypeNames[] ControllerNames =
        {
            new ControllerTypeNames(ControllerType.Unknown, "Unknown"),
            new ControllerTypeNames(ControllerType.APM403, "APM403"),
            new ControllerTypeNames(ControllerType.BasicParallelController, "BPC")
            {
                FullName = "BasicParallelController"
            },
            new ControllerTypeNames(ControllerType.ICNT, "ICNT")
            {
                FullName = "InteliCompact NT"
            },
            new ControllerTypeNames(ControllerType.ID, "ID")
            {
                FullName = "InteliDrive"
            },
            new ControllerTypeNames(ControllerType.IDMobile, "IDMobile")
            {
                FullName = "InteliDrive Mobile"
            },
            new ControllerTypeNames(ControllerType.ID32, "IdOnyx")
            {
                FullName = "InteliDrive Onyx"
            },
            new ControllerTypeNames(ControllerType.IG, "IG")
            {
                FullName = "InteliGen"
            },
            new ControllerTypeNames(ControllerType.IGSNT, "IGSNT")
            {
                FullName = "InteliGen NT"
            },
            new ControllerTypeNames(ControllerType.IL, "IL")
            {
                FullName = "InteliLite"
            },
            new ControllerTypeNames(ControllerType.IL3, "IL3")
            {
                OfficialName = "IL",
                FullName = "InteliLite 3",
                OfficialFullName = "InteliLite"
            },
            new ControllerTypeNames(ControllerType.ILNT, "ILNT")
            {
                FullName = "InteliLite NT"
            },
            new ControllerTypeNames(ControllerType.IS, "IS")
            {
                FullName = "InteliSys"
            },
            new ControllerTypeNames(ControllerType.IS32, "IS3")
            {
                FullName = "InteliSys 3"
            },
            new ControllerTypeNames(ControllerType.InteliNano, "InteliNano")
            {
                FullName = "InteliNano NT"
            },
            new ControllerTypeNames(ControllerType.InteliPro, "InteliPro"),
            new ControllerTypeNames(ControllerType.MainsPro, "MainsPro"),
            new ControllerTypeNames(ControllerType.VISA, "VISA"),
            new ControllerTypeNames(ControllerType.ILX, "InteliLite 9")
            {
                OfficialName = "IL"
            },
            new ControllerTypeNames(ControllerType.IG200, "IG 200")
            {
                OfficialName = "IG200",
                OfficialFullName = "InteliGen 200"
            },
            new ControllerTypeNames(ControllerType.IM210, "IM 210")
            {
                OfficialName = "IM210",
                OfficialFullName = "InteliMains 210"
            },
            new ControllerTypeNames(ControllerType.IG500, "IG 500")
            {
                OfficialName = "IG500",
                OfficialFullName = "InteliGen 500"
            }
        };

        private static ControllerTypeNames GetControllerNames(ControllerType type)
        {
            // Linear search. A type absent from the table gets "Unknown" for every name variant,
            // and First throws InvalidOperationException if the Unknown entry is missing.
            var controllerTypeNames = 
                ControllerNames.FirstOrDefault(c => c.Type == type) 
                ?? ControllerNames.First(c => c.Type == ControllerType.Unknown);
            return controllerTypeNames;
        }
    }
}
