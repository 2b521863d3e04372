/*
 * Supplies the QuickConnection-specific parts of an ImportItemDto. CreateDefaultItem returns a new
 * QuickConnectionDto, GetItemType reports CoreObjectType.QuickConnection, and SetValue converts
 * one named text value through Validation and writes it into that DTO. Each value gets its own
 * SetValue call, so the fields can arrive in any order.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportQuickConnection : ImportItemDto
    {
        public ImportQuickConnection(PsClient client, XmlFileConsts.TransformIds transform) : base(client, transform)
        {

        }

        protected override ItemDto CreateDefaultItem()
        {
            return new QuickConnectionDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.QuickConnection;
        }

        /// <summary>
        /// Names match case-insensitively, and the first match returns; unknown names are ignored.
        /// The bool each Validation call returns is discarded, so a value that fails to parse, such
        /// as "yesterday" for FdDateModified, leaves that field as it was.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            // The cast assumes inputItem came from CreateDefaultItem; any other DTO type throws
            // InvalidCastException here.
            QuickConnectionDto item = (QuickConnectionDto)inputItem;
            if (name.Equals("HistoryTypeRead", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum<HistoryType>(delegate (HistoryType x)
                {
                    item.HistoryTypeRead = x;
                }, value);
                return;
            }
            if (name.Equals("HistoryEnable", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum<HistoryEnabling>(delegate (HistoryEnabling x)
                {
                    item.HistoryEnable = x;
                }, value);
                return;
            }
            if (name.Equals("FdDateModified", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (DateTime x)
                {
                    item.FdDateModified = x;
                }, value);
                return;
            }
            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(delegate (string x)
                {
                    item.Name = x;
                }, value);
                return;
            }
        }
    }
}
