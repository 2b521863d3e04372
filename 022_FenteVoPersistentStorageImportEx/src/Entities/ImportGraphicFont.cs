/*
 * Builds GraphicFontDto items of the GraphicFont object type from name/value pairs, on the
 * ImportItemDto base. Code pages and supported displays are list fields set through
 * Validation.SetList, FontSize is bounded by the full int range, and the other fields use plain
 * SetValue. Unmatched names are ignored, with no call to base.SetValue.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportGraphicFont : ImportItemDto
    {
        public ImportGraphicFont(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            return new GraphicFontDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.GraphicFont;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (GraphicFontDto)inputItem;
            if (name.Equals("CodePages", StringComparison.InvariantCultureIgnoreCase))
            {
                // The getter lambda captures item, so SetList sees CodePages as it is at call
                // time.
                Validation.SetList(x => item.CodePages = x, value, () => item.CodePages);
                return;
            }
            if (name.Equals("SuppDisplays", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetList(x => item.SuppDisplays = x, value, () => item.SuppDisplays);
                return;
            }
            if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateCreated = x, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }
            if (name.Equals("FormatVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FormatVersion = x, value);
                return;
            }
            if (name.Equals("FontSize", StringComparison.InvariantCultureIgnoreCase))
            {
                // int.MaxValue and int.MinValue as bounds impose no range tighter than int on the
                // font size.
                Validation.SetValue(x => item.FontSize = x, value, int.MaxValue, int.MinValue);
                return;
            }
        }
    }
}
