/*
 * Exports a GroupDto with lazy preparation. Parameters are gathered only while both lists are
 * empty, and the base GetEntityNode then builds the node from them.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportGroupDto : DataExportWsvItem
    {
        public ExportGroupDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Group;
        }

        /// <summary>
        /// Adds the name and history settings, then the base's own parameters and inner types. A
        /// null entity stops before the base is called.
        /// </summary>
        protected override void PrepareParametersAndInners()
        {
            GroupDto gr = Entity as GroupDto;

            EntityParameters.Clear();

            if (gr == null)
                return;

            if (gr.Name != null)
                EntityParameters.Add(new Parameter("Name", gr.Name));
            EntityParameters.Add(new Parameter("HistoryTypeRead", gr.HistoryTypeRead.GetHashCode().ToString()));
            // Both history fields are written through GetHashCode, whereas the controller exporter
            // writes HistoryEnable with ToString.
            EntityParameters.Add(new Parameter("HistoryEnable", gr.HistoryEnable.GetHashCode().ToString()));

            base.PrepareParametersAndInners();

        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            if (EntityParameters.Count == 0 && EntityInnerTypes.Count == 0)
                PrepareParametersAndInners();
            return base.GetEntityNode(addSensitiveInfo);
        }
    }
}
