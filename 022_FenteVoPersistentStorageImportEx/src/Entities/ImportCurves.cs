/*
 * Imports curve items: builds CurvesDto values from named strings, finds a stored curve with the
 * same default flag, curve type and name, and replaces it only when the data version is higher.
 * ProcessFieldData records where the field data comes from and a default target under "Curves".
 * ProcessFdFileSystemPath may swap that target for an absolute file path. PostImportActions then
 * copies the data, and removes the stored item if the copy fails. ResetItemValues clears both
 * paths so one item's paths never carry into the next.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.IO;
using System.Xml.XPath;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    class ImportCurves : ImportItemDto
    {
        /// <summary>
        /// Source path of the field data, set in ProcessFieldData and read in PostImportActions.
        /// </summary>
        private string _pathLoadFieldData;
        /// <summary>
        /// Copy destination; starts as a location derived from the relative path and may be
        /// replaced by a rooted path in ProcessFdFileSystemPath.
        /// </summary>
        private string _pathToExtraSavedData;

        public ImportCurves(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override ItemDto CreateDefaultItem()
        {
            return new CurvesDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Curve;
        }

        protected override void ResetItemValues()
        {
            _pathLoadFieldData = null;
            _pathToExtraSavedData = null;
            base.ResetItemValues();
        }

        protected override object GetPredicateForExisted(ItemDto item)
        {
            var importedItem = item as CurvesDto;
            // All three fields must match for a stored curve to count as the same item; curves
            // that differ only in IsDefault are distinct.
            return new Func<CurvesDto, bool>(t =>
                t.IsDefault == importedItem.IsDefault
                && t.CurveType == importedItem.CurveType
                && t.Name == importedItem.Name);
        }

        protected override bool ItemIsNewer(ItemDto newItem, ItemDto existedItem)
        {
            var item = newItem as CurvesDto;
            var existed = existedItem as CurvesDto;
            // Strict comparison: versions 4 against 3 give true, 3 against 3 give false, so an
            // equal version never replaces the stored curve.
            return item.DtoFdDataVersion > existed.DtoFdDataVersion;
        }

        protected override byte[] ProcessFieldData(ItemDto item, string relativeFilePath)
        {
            _pathLoadFieldData = ImportUtils.PreparePath(relativeFilePath, false);
            _pathToExtraSavedData = ImportUtils.PathToStoreFdOutsidePs(relativeFilePath, "Curves");
            // The paths are only recorded here; the returned bytes still come from the base
            // method.
            return base.ProcessFieldData(item, relativeFilePath);
        }

        protected override void ProcessFdFileSystemPath(ItemDto item, string fdFileSystemPath)
        {
            // Only a rooted path that names a file replaces the destination; a relative path or
            // one ending in a separator gives an empty file name and leaves the stored destination
            // as it is.
            if (Path.IsPathRooted(fdFileSystemPath) && !String.IsNullOrEmpty(Path.GetFileName(fdFileSystemPath)))
            {
                _pathToExtraSavedData = fdFileSystemPath;
            }
        }

        protected override bool PostImportActions(ItemDto item)
        {
            // If the copy fails, the item is deleted by Id and false returned, so storage does not
            // keep a curve whose field data did not copy.
            if (!ImportUtils.RemoveDirAndCopy(_pathLoadFieldData, _pathToExtraSavedData))
            {
                DeleteItemFromPs(item.Id);
                return false;
            }
            return true;
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (CurvesDto)inputItem;
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.Name = x, value);
                return;
            }
            if (name.Equals("CurveType", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum<CurveTypes>(x => item.CurveType = x, value);
                return;
            }
            if (name.Equals("FdDateCreated", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateCreated = x, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", StringComparison.InvariantCultureIgnoreCase))
            {
                // This is the last branch; any other name is ignored, since there is no call to
                // base.SetValue.
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }
        }
    }
}
