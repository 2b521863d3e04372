/*
 * Imports help entries whose content is a folder on disk rather than bytes in the record.
 * ProcessFieldData remembers the prepared source folder and picks a storage path under a Help
 * folder, returning no bytes. PostImportActions then copies that folder to the stored path and
 * removes the item from the store by its id if the copy fails. The remembered path is per-instance
 * state, so ProcessFieldData must run before PostImportActions for the same item, and
 * ResetItemValues clears it between items.
 */
using System;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportHelp : DataSuppControllerIds
    {
        #region Constructors

        public ImportHelp(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        { }

       
        #endregion

        #region Variables

        /// <summary>
        /// Source folder prepared by ProcessFieldData and consumed by PostImportActions; null after
        /// a reset.
        /// </summary>
        private string _pathToLoadFieldData;

        #endregion

        #region Methods

        protected override ItemDto CreateDefaultItem()
        {
            return new HelpDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Help;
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
            // A path already present in the imported data is kept; only a null or empty one is
            // replaced with the derived storage location.
            if (fsItem != null && string.IsNullOrEmpty(fsItem.FdFileSystemPath))
            {
                fsItem.FdFileSystemPath = ImportUtils.PathToStoreFdOutsidePs(relativeFilePath, "Help");
            }

            // Returns no bytes; the file content is moved by the folder copy in PostImportActions.
            return null;
        }

        /// <summary>
        /// A stored help entry counts as the same item only when both the file name and the
        /// language code match exactly, so the same file in two languages stays as two entries.
        /// </summary>
        protected override object GetPredicateForExisted(ItemDto item)
        {
            HelpDto importedItem = (HelpDto)item;
            return
                new Func<HelpDto, bool>(
                    t => t.FdFileName == importedItem.FdFileName && t.FdLanguageLcid == importedItem.FdLanguageLcid);
        }

        protected override bool ItemIsNewer(ItemDto newItem, ItemDto existedItem)
        {
            HelpDto newResult = (HelpDto)newItem;
            HelpDto existedResult = (HelpDto)existedItem;

            // Uses >=, so an equal data version still counts as newer: importing 1.2 over a stored
            // 1.2 returns true.
            return (newResult.DtoFdDataVersion) >= existedResult.DtoFdDataVersion;
        }
        
        protected override bool PostImportActions(ItemDto item)
        {
            if (!ImportUtils.RemoveDirAndCopy(_pathToLoadFieldData, ((HelpDto)item).FdFileSystemPath))
            {
                DeleteItemFromPs(item.Id);
                return false;
            }
            return true;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            HelpDto item = (HelpDto) inputItem;

            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Name = x), value);
            }
            else if (name.Equals("FdFileName", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.FdFileName = x), value);
            }
            else if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((Version x) => item.DtoFdDataVersion = x, value);
            }
            else if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((DateTime x) => item.FdDateCreated = x, value);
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
