/*
 * Imports a firmware module entry into a new FwModuleDto from named parameters matched ignoring
 * case. Identification is passed with the bounds of int, and text, version and date fields without
 * bounds. The list of supported bootloaders goes through SetList. Unknown names are ignored.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    /// <summary>
    /// Definition of Firmware module
    /// </summary>
    internal class ImportFwModule : ImportItemDto
    {
        public ImportFwModule(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        /// <summary>
        /// Each import starts from an empty FwModuleDto.
        /// </summary>
        protected override ItemDto CreateDefaultItem()
        {
            return new FwModuleDto();
        }


        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.FwModule;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            // The cast throws if the item is of another type.
            var item = (FwModuleDto)inputItem;
            if (name.Equals("Identification", StringComparison.InvariantCultureIgnoreCase))
            {
                // Identification is checked against the full int range.
                Validation.SetValue(x => { item.Identification = x; }, value, int.MaxValue, int.MinValue);
            }
            else if (name.Equals("HwVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.HwVersion = x; }, value);
            }
            else if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.Name = x; }, value);
            }
            else if (name.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.Description = x; }, value);
            }
            else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.FdDateCreated = x; }, value);
            }
            else if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.FdDateModified = x; }, value);
            }
            else if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.DtoFdDataVersion = x; }, value);
            }
            else if (name.Equals("SupportedBootloaders", StringComparison.InvariantCultureIgnoreCase))
            {
                // SetList gets both a setter and a getter. The getter reads SupportedBootloaders
                // at the time it is called, so a second SupportedBootloaders parameter sees what
                // the first one stored.
                Validation.SetList(x => { item.SupportedBootloaders = x; }, value, () => item.SupportedBootloaders);
            }
        }


    }



}
