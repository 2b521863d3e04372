/*
 * Exports an EcuFileDto as an item node. Descriptive strings are written only when non-null, while
 * the format, type, bus, protocol, module and date fields are always written. CreateItemNode
 * builds the node from them with the item type name and InnerId.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportEcuFileDto : ExportItemDto
    {
        public ExportEcuFileDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.EcuFile;
        }

        /// <summary>
        /// The list is cleared before the entity is checked, so an entity that is not an EcuFileDto
        /// returns null and leaves no parameters behind.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            EcuFileDto ecuFile = Entity as EcuFileDto;

            EntityParameters.Clear();
            
            if (ecuFile == null)
                return null;

            if (ecuFile.EcuName != null)
                EntityParameters.Add(new Parameter("EcuName", ecuFile.EcuName));
            if (ecuFile.EcuFileNameWoutExtension != null)
                EntityParameters.Add(new Parameter("EcuFileNameWoutExtension", ecuFile.EcuFileNameWoutExtension));
            // EcuFileFormat and BusType are written as GetHashCode numbers, while EcuType,
            // Protocol and EcuModules use their ToString text.
            EntityParameters.Add(new Parameter("EcuFileFormat", ecuFile.EcuFileFormat.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("EcuType", ecuFile.EcuType.ToString()));
            EntityParameters.Add(new Parameter("BusType", ecuFile.BusType.GetHashCode().ToString()));
            // Both dates use the round-trip "O" format.
            EntityParameters.Add(new Parameter("FdDateCreated", ecuFile.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", ecuFile.FdDateModified.ToString("O")));
            if (ecuFile.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", ecuFile.DtoFdDataVersion.ToString()));
            EntityParameters.Add(new Parameter("Protocol", ecuFile.Protocol.ToString()));
            if (ecuFile.EcuDescription != null)
                EntityParameters.Add(new Parameter("EcuDescription", ecuFile.EcuDescription));
            // EcuModules is written on every call, as its ToString text.
            EntityParameters.Add(new Parameter("EcuModules", ecuFile.EcuModules.ToString()));

            return CreateItemNode(this.GetItemType().ToString(), this.InnerId.ToString());
        }
    }
}
