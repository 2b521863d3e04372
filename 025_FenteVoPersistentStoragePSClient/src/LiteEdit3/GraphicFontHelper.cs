/*
 * Finds, reads and stores graphic font records, filtering them by supported display and an
 * optional format version and leaving the storage work to the inherited base-class calls.
 * CreateBaseGraphicFontDto builds a new DTO from font parameters. The AddGraphicFont overloads
 * stamp its creation time before storing it. SaveGraphicFont hands both the add and the update
 * method to SaveItem and reports the saved Id. Every public call turns its optional LiteEditClient
 * into a PsClient before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class GraphicFontHelper : BaseLiteEditHelperClass
    {
        protected override CoreObjectType DataType => CoreObjectType.GraphicFont;
        private static readonly GraphicFontHelper Instance = new GraphicFontHelper();

        private GraphicFontHelper()
        {
        }

        public static GraphicFontHelper GetInstance()
        {
            return Instance;
        }

        public List<GraphicFontDto> GetGraphicFonts(int display, Version formatVersion = null, LiteEditClient leClient = null)
        {
            // A font needs a non-null SuppDisplays list that contains the display. A null
            // formatVersion accepts any version; otherwise Version equality compares components,
            // so 1.2 matches only 1.2 and not 1.2.0.
            bool Match(GraphicFontDto t) => (t.SuppDisplays != null) && t.SuppDisplays.Contains(display) &&
                                            ((formatVersion == null) || (t.FormatVersion == formatVersion));
            return GetItems<GraphicFontDto>(Match,
                            GetPsClientFromLiteEditClient(leClient));
        }

        public List<GraphicFontDto> GetIL3GraphicFonts(LiteEditClient leClient = null)
        {
            // Returns fonts for the Big4_LCD_Edit display in any format version.
            return GetGraphicFonts((int)ControllerDisplayDto.Big4_LCD_Edit,
                                    null,
                                    leClient);
        }

        public byte[] GetGraphicFontData(GraphicFontDto item,
                                         LiteEditClient leClient = null)
        {
            return GetGraphicFontData(item.Id,
                                      leClient);
        }

        public byte[] GetGraphicFontData(Guid itemId,
                                         LiteEditClient leClient = null)
        {
            return GetFieldData(itemId,
                                GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Does not assign FdFileName
        /// </summary>
        public GraphicFontDto CreateBaseGraphicFontDto(int fontSize, List<int> codePages, List<int> suppDisplays, Version formatVersion)
        {
            // Id and FdFileName are not set here, and IsDefault is forced to false.
            return new GraphicFontDto
                   {
                       IsDefault = false,
                       FontSize = fontSize,
                       CodePages = codePages,
                       SuppDisplays = suppDisplays,
                       FormatVersion = formatVersion,
                       FdDateCreated = DateTime.UtcNow,

                   };
        }

        public bool AddGraphicFont(int fontSize, List<int> codePages, List<int> suppDisplays, Version formatVersion, byte[] fieldData,
                                   LiteEditClient leClient = null)
        {
            var item = CreateBaseGraphicFontDto(fontSize, codePages, suppDisplays, formatVersion);
            return AddGraphicFont(item, fieldData, leClient);
        }

        public bool AddGraphicFont(GraphicFontDto item,
                                   byte[] fieldData,
                                   LiteEditClient leClient = null)
        {
            // Overwrites FdDateCreated with the current UTC time, so a DTO built earlier by
            // CreateBaseGraphicFontDto records when it was added rather than when it was built.
            if (item != null)
                item.FdDateCreated = DateTime.UtcNow;
            return AddItem(item,
                           fieldData,
                           GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteGraphicFont(Guid itemId,
                                LiteEditClient leClient = null)
        {
            return DeleteItem(itemId,
                       GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateGraphicFont(GraphicFontDto item,
                                   byte[] data = null,
                                   LiteEditClient leClient = null)
        {
            return UpdateItem(item,
                              data,
                              GetPsClientFromLiteEditClient(leClient));
        }

        public Guid SaveGraphicFont(GraphicFontDto item,
                                    byte[] data,
                                    LiteEditClient leClient = null)
        {
            // SaveItem receives both AddGraphicFont and UpdateGraphicFont and decides which one
            // runs. A false result maps to Guid.Empty and success maps to item.Id, which is read
            // only after SaveItem returns.
            return !SaveItem(item,
                             data,
                             AddGraphicFont,
                             UpdateGraphicFont,
                             leClient) ?
                       Guid.Empty :
                       item.Id;
        }
    }
}
