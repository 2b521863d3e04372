/*
 * Exports a ControllerDto, obtained either by id through the client or from an existing
 * ControllerDto. Parameters are prepared lazily: GetEntityNode fills them only while both lists
 * are empty, so later calls reuse what was gathered.
 */
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.PSClient;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportControllerDto : DataExportWsvItem
    {
        public ExportControllerDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public ExportControllerDto(ControllerDto item) : base(item)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Controller;
        }

        /// <summary>
        /// Adds the controller's own fields, then lets the base add its parameters and inner types.
        /// A null entity, or one that is not a ControllerDto, leaves the list empty and skips the
        /// base.
        /// </summary>
        protected override void PrepareParametersAndInners()
        {
            ControllerDto controller = Entity as ControllerDto;

            EntityParameters.Clear();

            if (controller == null)
                return;

            if (controller.Name != null)
                EntityParameters.Add(new Parameter("Name", controller.Name));
            EntityParameters.Add(new Parameter("HistoryEnable", controller.HistoryEnable.ToString()));
            // HistoryTypeRead is written as a number from GetHashCode, while ControllerType uses
            // its ToString text.
            EntityParameters.Add(new Parameter("HistoryTypeRead", controller.HistoryTypeRead.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("ControllerType", controller.ControllerType.ToString()));

            base.PrepareParametersAndInners();
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            // Preparation runs only while nothing has been gathered yet, so a second call reuses
            // the earlier lists instead of rebuilding them.
            if (EntityParameters.Count == 0 && EntityInnerTypes.Count == 0)
                PrepareParametersAndInners();

            return base.GetEntityNode(addSensitiveInfo);
        }
    }
}
