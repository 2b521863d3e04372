/*
 * Exports a WsvItemDto by adding its group id and synchronization setting as parameters, then
 * creating the item node.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal abstract class DataExportWsvItem : ExportItemDto
    {
        protected DataExportWsvItem(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
            {
            }

        /// <summary>
        /// Takes an already loaded item instead of looking one up by id.
        /// </summary>
        protected DataExportWsvItem(WsvItemDto item) : base(item)
        {
        }

        protected override void PrepareParametersAndInners()
        {
            var item = (Entity as WsvItemDto);
            if (item == null)
            {
                return;
            }
            EntityParameters.Add(new Parameter("WsvGroupId", item.WsvGroupId.ToString()));
            // GetHashCode writes the setting as a number rather than as its name.
            EntityParameters.Add(new Parameter("SynchronizeWithWsv", item.SynchronizeWithWsv.GetHashCode().ToString()));
            // The base parameters come after the two added here.
            base.PrepareParametersAndInners();
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            // Preparation runs only while both collections are empty, so a second call to
            // GetEntityNode does not add the parameters twice.
            if (EntityParameters.Count == 0 && EntityInnerTypes.Count == 0)
            {
                PrepareParametersAndInners();
            }
            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
    }
}
