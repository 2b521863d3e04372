/*
 * Maps controller types to archive file extensions (without the dot) and back. The forward map is
 * the switch in GetArchiveExtension(ControllerType). The byte overload and the reverse lookup both
 * go through that switch, so a new type added there reaches all three. Several types share an
 * extension, so the reverse lookup can return more than one type.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Common
{
    public static class ControllerArchiveExtensions
    {
        public const string ArchiveExtensionIG = "aig";
        public const string ArchiveExtensionIS = "ais";
        public const string ArchiveExtensionIL = "ail";
        public const string ArchiveExtensionID = "aid";
        public const string ArchiveExtensionIGSNT = "ant";
        /// <summary>
        /// Same text as ArchiveExtensionIL, so an "ail" archive resolves back to both IL and ILNT.
        /// </summary>
        public const string ArchiveExtensionILNT = "ail";
        public const string ArchiveExtensionICNT = "aic";
        public const string ArchiveExtensionIDMobile = "aim";
        public const string ArchiveExtensionInteliPro = "aip";
        public const string ArchiveExtensionInteliNano = "ain";
        public const string ArchiveExtensionIL3 = "ail3";
        public const string ArchiveExtensionApm403 = "apma";
        public const string ArchiveExtensionSpcBased = "aig3";

        public static string GetArchiveExtension(this byte controllerType)
        {
            // A value that is not a defined ControllerType gets an empty string and never reaches
            // the switch.
            return System.Enum.IsDefined(typeof(ControllerType), controllerType) 
                ? GetArchiveExtension((ControllerType) controllerType) 
                : string.Empty;
        }

        /// <summary>
        /// The controller types whose archives carry this extension (without the dot), or null for none.
        /// </summary>
        public static List<ControllerType> GetControllerTypeByExtension(string extension)
        {
            // Runs every ControllerType through the forward switch. A null or empty extension
            // matches nothing, so types mapped to the empty string are never returned. The ==
            // comparison is ordinal and case sensitive: "AIL3" finds nothing, while "ail3" finds
            // IL3, BasicParallelController, VISA and ILX.
            var types = System.Enum.GetValues(typeof(ControllerType)).Cast<ControllerType>()
                .Where(type => !string.IsNullOrEmpty(extension) && GetArchiveExtension(type) == extension).Distinct().ToList();
            // An empty result becomes null rather than an empty list, so callers must test for
            // null.
            return types.Count > 0 ? types : null;
        }

        public static string GetArchiveExtension(ControllerType controllerType)
        {
            switch (controllerType)
            {
                case ControllerType.IG:
                    return ArchiveExtensionIG;
                case ControllerType.IS:
                    return ArchiveExtensionIS;
                case ControllerType.IL:
                    return ArchiveExtensionIL; 
                case ControllerType.ID:
                    return ArchiveExtensionID;
                case ControllerType.IGSNT:
                    return ArchiveExtensionIGSNT;
                case ControllerType.ILNT:
                    return ArchiveExtensionILNT;
                case ControllerType.ICNT:
                    return ArchiveExtensionICNT;
                case ControllerType.IDMobile:
                    return ArchiveExtensionIDMobile;
                case ControllerType.InteliPro:
                    return ArchiveExtensionInteliPro;
                case ControllerType.InteliNano:
                    return ArchiveExtensionInteliNano;
                case ControllerType.IL3:
                case ControllerType.BasicParallelController:
                case ControllerType.VISA:
                case ControllerType.ILX:
                    return ArchiveExtensionIL3;
                case ControllerType.APM403:
                    return ArchiveExtensionApm403;
                case ControllerType.IG200:
                case ControllerType.IM210:
                case ControllerType.IG500:
                    return ArchiveExtensionSpcBased;
                // Types without a case here, such as ID32, IS32, MainsPro and Unknown, have no
                // archive extension.
                default:
                    return string.Empty;
            }
        }
    }
}
