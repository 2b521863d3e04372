/*
 * Turns named parameter values into a GroupDto for import, plugging into the shared item import
 * flow through the overrides that create the item, report its type and set its values.
 */
using System;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportGroup : DataWsvItem
    {
        #region Constructors

        public ImportGroup(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// A fresh, empty GroupDto is the target that SetValue fills.
        /// </summary>
        protected override ItemDto CreateDefaultItem()
        {
            return new GroupDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.Group;
        }

        /// <summary>
        /// Parameter names are matched ignoring case. Name is set as text, and the two history
        /// settings are parsed into their enum types by Validation.SetEnum. Any other name goes to
        /// the base class so the shared fields still load.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            GroupDto item = (GroupDto) inputItem;

            if (name.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((x => item.Name = x), value);
            }
            else if (name.Equals("HistoryTypeRead", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum((HistoryType x) => item.HistoryTypeRead = x, value);
            }
            else if (name.Equals("HistoryEnable", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum((HistoryEnabling x) => item.HistoryEnable = x, value);
            }
            else
            {
                base.SetValue(item, name, value);
            }
        }

        #endregion
    }
}
