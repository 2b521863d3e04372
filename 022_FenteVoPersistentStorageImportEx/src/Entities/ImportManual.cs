/*
 * Imports manual documents whose content is a folder on disk rather than bytes in the record.
 * ProcessFieldData records the prepared source folder and fills in a storage path under a Manuals
 * folder when none was given. PostImportActions copies the folder there and removes the item from
 * the store by its id if the copy fails. _pathToLoadFieldData carries that folder between the two
 * calls, and ResetItemValues clears it before the base reset.
 */
using System;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportManual : DataSuppControllerIds
    {
        #region Constructors

        public ImportManual(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        { }

        #endregion

        #region Variables

        /// <summary>
        /// Null until ProcessFieldData runs for the current item.
        /// </summary>
        private string _pathToLoadFieldData;

        #endregion

        #region Methods

        protected override ItemDto CreateDefaultItem()
        {
            return new ManualDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Manual;
        }

        protected override void ResetItemValues()
        {
            _pathToLoadFieldData = null;
            base.ResetItemValues();
        }

        protected override byte[] ProcessFieldData(ItemDto item, string relativeFilePath)
        {
            _pathToLoadFieldData = ImportUtils.PreparePath(relativeFilePath, false);

            IDtoFdFileSystemPath fsItem = item as IDtoFdFileSystemPath;
            // An FdFileSystemPath already given in the imported data is kept.
            if (fsItem != null && string.IsNullOrEmpty(fsItem.FdFileSystemPath))
            {
                fsItem.FdFileSystemPath = ImportUtils.PathToStoreFdOutsidePs(relativeFilePath, "Manuals");
            }

            return null;
        }

        /// <summary>
        /// Duplicates are found by exact file name plus language code; the manual's section and
        /// type play no part in the match.
        /// </summary>
        protected override object GetPredicateForExisted(ItemDto item)
        {
            ManualDto importedItem = (ManualDto)item;
            return
                new Func<ManualDto, bool>(
                    t => t.FdFileName == importedItem.FdFileName && t.FdLanguageLcid == importedItem.FdLanguageLcid);
        }

        protected override bool ItemIsNewer(ItemDto newItem, ItemDto existedItem)
        {
            ManualDto newResult = (ManualDto)newItem;
            ManualDto existedResult = (ManualDto)existedItem;

            // Equal versions pass: a manual at version 2.0 replaces a stored 2.0, but returns
            // false against a stored 2.1.
            return (newResult.DtoFdDataVersion) >= existedResult.DtoFdDataVersion;
        }
        
        /// <summary>
        /// On a failed copy the item is reported as failed after its record is deleted again, so
        /// the stored record does not point at an empty target path.
        /// </summary>
        protected override bool PostImportActions(ItemDto item)
        {
            if (!ImportUtils.RemoveDirAndCopy(_pathToLoadFieldData, ((ManualDto)item).FdFileSystemPath))
            {
                DeleteItemFromPs(item.Id);
                return false;
            }
            return true;
        }

        /// <summary>
        /// ManualType is parsed as an enum, ApplicationType and FdLanguageLcid as integers, and the
        /// date and version into their own types. Unknown names go to the base class.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            ManualDto item = (ManualDto) inputItem;

            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Name = x), value);
            }
            else if (name.Equals("FdFileName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.FdFileName = x), value);
            }
            else if (name.Equals("Section", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Section = x), value);
            }
            else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((DateTime x) => item.FdDateCreated = x, value);
            }
            else if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((Version x) => item.DtoFdDataVersion = x, value);
            }
            else if (name.Equals("ManualType", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum((ManualTypes x) => item.ManualType = x, value);
            }
            else if (name.Equals("ApplicationType", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((int x) => item.ApplicationType = x, value);
            }
            else if (name.Equals("FdLanguageLcid", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((int x) => item.FdLanguageLcid = x, value);
            }
            else
            {
                base.SetValue(item, name, value);
            }
        }

        #endregion
    }
}
