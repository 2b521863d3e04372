/*
 * Imports items of the Firmware object type on the DataControllerId base. Simple values arrive
 * through SetValue, which maps known names and passes the rest to base.SetValue. The
 * supported-controller list arrives as an XML child node through LoadInnerType, which hands it to
 * DataSuppControllerIds. CreateDefaultItem starts each item with an empty SuppControllers list, so
 * that loader receives a list rather than null.
 */
using System;
using System.Collections.Generic;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportFirmware : DataControllerId
    {
        public ImportFirmware(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            // Creating the empty list here means the current list passed in LoadInnerType is never
            // null for a freshly created item.
            return new FirmwareDto() { SuppControllers = new List<SuppControllerId>() };
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Firmware;
        }

        protected override void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
        {
            // Only a "SuppControllers" node is handled, matched case-insensitively; any other
            // inner type is ignored, with no call to a base implementation.
            if (type.Equals("SuppControllers", StringComparison.InvariantCultureIgnoreCase))
            {
                // The setter and the current list both refer to the FirmwareDto passed in, so the
                // loader works on this item's SuppControllers.
                DataSuppControllerIds.LoadSuppController(x => ((FirmwareDto)inputItem).SuppControllers = x, ((FirmwareDto)inputItem).SuppControllers, node);
            }
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (FirmwareDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Name = x, value);
                return;
            }
            if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateCreated = x, value);
                return;
            }
            if (name.Equals("FdFileName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdFileName = x, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }
            if (name.Equals("Archive", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Archive = x, value);
                return;
            }
            if (name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Description = x, value);
                return;
            }
            if (name.Equals("SupportedBootloaders", StringComparison.InvariantCultureIgnoreCase))
            {
                // SupportedBootloaders goes through SetList with a getter that reads the property
                // when called.
                Validation.SetList(x => item.SupportedBootloaders = x, value, () => item.SupportedBootloaders);
                return;
            }

            // Remaining names, including those handled by DataControllerId, go to the base class.
            base.SetValue(item, name, value);
        }
    }
}
