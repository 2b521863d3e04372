/*
 * Holds the LiteEdit defaults that LiteEditClient and the helpers fall back on: program code,
 * English LCID, controller family name, display, help file name, id format strings and supported
 * controller types.
 */
using System.Collections.Generic;
using FenteVo.Cooperation;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    internal static class LeConsts
    {
        internal const ProgramCode LeAppType = ProgramCode.LiteEditor;

        /// <summary>
        /// 1033 is the Windows LCID for English (United States); HelpFilesHelper falls back to it
        /// when the requested language has no help.
        /// </summary>
        internal const int LcidEnglish = 1033;

        internal const string DefaultControllerFamilyName = "InteliLite";

        internal const byte[] DefaultControllerFamilyImage = null;

        /// <summary>
        /// These are composite format strings; for example, string.Format of the three-part pattern
        /// with 4, 2 and 1 gives "4-2-1".
        /// </summary>
        internal const string FormatControllerType = @"{0}";
        internal const string FormatControllerApplication = @"{0}-{1}";
        internal const string FormatControllerApplicationBranch = @"{0}-{1}-{2}";

        internal const int Il3Display = (int)ControllerDisplayDto.Big4_LCD_Edit;

        internal const string DefaultHtmlHelpFileName = @"Default.htm";

        /// <summary>
        /// Used as LiteEditClient.SupportedControllers when no list is supplied.
        /// </summary>
        internal static readonly List<byte> LeControllerTypes = new List<byte>
                                                          {
                                                              (int)ControllerTypeDto.InteliExp,
                                                              (int)ControllerTypeDto.InteliLite,
                                                              (int)ControllerTypeDto.CLD
                                                          };
    }
}
