/*
 * Turns name/value text pairs into a ControlWindowDto of the ControlWindow object type, on top of
 * the DataControllerId import base. The base creates each item through CreateDefaultItem, reports
 * its kind through GetItemType and passes every value to SetValue. This class only maps its own
 * property names, matched case-insensitively, and hands every other name to base.SetValue so
 * fields kept by DataControllerId are still filled.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportControlWindow : DataControllerId
    {
        public ImportControlWindow(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            return new ControlWindowDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.ControlWindow;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (ControlWindowDto)inputItem;
            // Each branch ends in return, so a name sets at most one property.
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Name = x, value);
                return;
            }
            if (name.Equals("CharacterSet", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.CharacterSet = x, value);
                return;
            }
            if (name.Equals("SuppDisplays", StringComparison.InvariantCultureIgnoreCase))
            {
                // List fields take a setter and a getter lambda; both capture item, so the getter
                // reads SuppDisplays as it is when the helper calls it.
                Validation.SetList(x => item.SuppDisplays = x, value, () => item.SuppDisplays);
                return;
            }
            if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateCreated = x, value);
                return;
            }
            if (name.Equals("LibraryVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.LibraryVersion = x, value);
                return;
            }
            if (name.Equals("MinAppVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.MinAppVersion = x, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }
            if (name.Equals("FdLanguageLcid", StringComparison.InvariantCultureIgnoreCase))
            {
                // int.MaxValue and int.MinValue are passed as bounds, so no range tighter than int
                // is imposed on the LCID here.
                Validation.SetValue(x => item.FdLanguageLcid = x, value, int.MaxValue, int.MinValue);
                return;
            }

            // Unmatched names go to the base class rather than being dropped.
            base.SetValue(item, name, value);
        }
    }
}
