/*
 * Turns a buffered-archive record into an XML entity node for export. GetEntityNode fills the
 * shared EntityParameters list with the archive's own fields and then hands off to the
 * controller-id base class, whose GetEntityNode builds and returns the node.
 */
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportBufferedArchiveDto : DataExportControllerIdDto
    {
        public ExportBufferedArchiveDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.BufferedArchive;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var data = Entity as BufferedArchiveDto;
            // Both lists are cleared before the type check, so a call whose Entity is not a
            // BufferedArchiveDto returns null with both lists empty.
            EntityParameters.Clear();
            EntityInnerTypes.Clear();
            if (data == null)
                return null;

            EntityParameters.Add(new Parameter("ConfigurationCrc", data.ConfigurationCrc.ToString()));
            EntityParameters.Add(new Parameter("ConfigurationLength", data.ConfigurationLength.ToString()));
            EntityParameters.Add(new Parameter("IsKnownConfiguration", data.IsKnownConfiguration.ToString()));
            // The "O" round-trip format writes the full date and time with its offset.
            EntityParameters.Add(new Parameter("LastConfigurationChange", data.LastConfigurationChange.ToString("O")));
            EntityParameters.Add(new Parameter("SerialNumber", data.SerialNumber.ToString()));


            // Null strings are left out entirely, not written as empty parameters.
            if (data.HwName != null)
                EntityParameters.Add(new Parameter("HwName", data.HwName));

            if (data.ArchiveExtension != null)
                EntityParameters.Add(new Parameter("ArchiveExtension", data.ArchiveExtension));

            // The parameters added above must already be in place when the base method runs.
            return base.GetEntityNode(addSensitiveInfo);
        }
    }
}
