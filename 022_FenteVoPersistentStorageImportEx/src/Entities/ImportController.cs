/*
 * Builds a ControllerDto of the Controller object type from named string values, on the
 * DataWsvItem import base. SetValue matches four names case-insensitively, gives each to a typed
 * Validation helper, and passes every other name to base.SetValue.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportController : DataWsvItem
    {
        public ImportController(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            return new ControllerDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Controller;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (ControllerDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Name = x, value);
                return;
            }
            if (name.Equals("HistoryEnable", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.HistoryEnable = x, value);
                return;
            }
            if (name.Equals("HistoryTypeRead", StringComparison.InvariantCultureIgnoreCase))
            {
                // HistoryTypeRead is parsed as a HistoryType enum value, not stored as text.
                Validation.SetEnum<HistoryType>(x => item.HistoryTypeRead = x, value);
                return;
            }
            if (name.Equals("ControllerType", StringComparison.InvariantCultureIgnoreCase))
            {
                // 255 and 0 span the whole byte range, so no range narrower than a byte is imposed
                // here.
                Validation.SetValueByte(x => item.ControllerType = x, value, 255, 0);
                return;
            }

            base.SetValue(item, name, value);
        }
    }
}
