/*
 * Exports a ConfFileDto as an item node that CreateItemNode builds from flat parameters.
 * Reference-typed fields are written only when non-null, while the two dates and the language id
 * are always present.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportConfFileDto : ExportItemDto
    {
        public ExportConfFileDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.ConfFile;
        }

        /// <summary>
        /// Returns null, with EntityParameters already emptied, when Entity is not a ConfFileDto.
        /// Otherwise it fills the list and builds the node from the item type name and InnerId.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            ConfFileDto confFile = Entity as ConfFileDto;

            EntityParameters.Clear();
            if (confFile == null)
                return null;

            if (confFile.DefaultExtension != null)
                EntityParameters.Add(new Parameter("DefaultExtension", confFile.DefaultExtension));
            if (confFile.KeyName != null)
                EntityParameters.Add(new Parameter("KeyName", confFile.KeyName));
            if (confFile.GroupConfFiles != null)
                EntityParameters.Add(new Parameter("GroupConfFiles", confFile.GroupConfFiles));
            
            // Both dates use the round-trip "O" format, so they keep fractional seconds and kind.
            EntityParameters.Add(new Parameter("FdDateCreated", confFile.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", confFile.FdDateModified.ToString("O")));
            if (confFile.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", confFile.DtoFdDataVersion.ToString()));
            if (confFile.Name != null)
                EntityParameters.Add(new Parameter("Name", confFile.Name));
            // FdLanguageLcid is written on every call as its numeric text.
            EntityParameters.Add(new Parameter("FdLanguageLcid", confFile.FdLanguageLcid.ToString()));

            return CreateItemNode(this.GetItemType().ToString(), this.InnerId.ToString());
        }

    }
}
