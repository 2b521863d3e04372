/*
 * Reads font records and their binary data from the persistent storage through one shared
 * instance, selecting fonts by format or returning all of them. Queries pass a predicate and the
 * client derived from the optional LiteEditClient to the inherited GetItems, and data is fetched
 * separately by Id.
 */
using System;
using System.Collections.Generic;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class FontHelper : BaseLiteEditHelperClass
    {
        private static readonly FontHelper Instance = new FontHelper();

        private FontHelper()
        { }

        protected override CoreObjectType DataType => CoreObjectType.Font;

        public static FontHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Gets font by its format
        /// </summary>
        /// <param name="leClient"></param>
        /// <param name="fontFormat"></param>
        /// <returns></returns>
        public FontDto GetFont(byte fontFormat, LiteEditClient leClient = null)
        {
            Func<FontDto, bool> del =
                t => t.FontFormat == fontFormat;

            List<FontDto> list = GetItems(del, GetPsClientFromLiteEditClient(leClient));

            // If several fonts share the format, the first one returned is used. A null or empty
            // result gives null.
            if (list != null && list.Count > 0)
                return list[0];

            return null;
        }

        public List<FontDto> GetAllAvailableFonts(LiteEditClient leClient = null)
        {
            Func<FontDto, bool> del =
                t => true;

            // Unlike the ECU list and firmware queries, this result is returned unsorted.
            return GetItems(del, GetPsClientFromLiteEditClient(leClient));
        }

        public byte[] GetFontData(FontDto fontDto, LiteEditClient leClient = null)
        {
            return fontDto == null ? null : GetFontData(fontDto.Id, leClient);
        }

        public byte[] GetFontData(Guid id, LiteEditClient leClient = null)
        {
            // Guid.Empty is answered with null up front, so a default Id never reaches
            // GetFieldData.
            return id != Guid.Empty ? GetFieldData(id, GetPsClientFromLiteEditClient(leClient)) : null;
        }
    }
}
