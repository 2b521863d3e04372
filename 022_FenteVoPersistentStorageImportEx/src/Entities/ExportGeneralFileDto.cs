/*
 * Exports a GeneralFileDto as an item node built from its name, file name, file group, dates and
 * data version. GetFdFileName reports its FdFileName.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportGeneralFileDto : ExportItemDto
    {
        public ExportGeneralFileDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.GeneralFile;
        }

        /// <summary>
        /// An entity that is not a GeneralFileDto returns null with EntityParameters emptied.
        /// Otherwise the filled list goes to CreateItemNode with the item type name and InnerId.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            GeneralFileDto general = Entity as GeneralFileDto;

            EntityParameters.Clear();

            if (general == null)
                return null;

            if (general.Name != null)
                EntityParameters.Add(new Parameter("Name", general.Name));
            if (general.FdFileName != null)
                EntityParameters.Add(new Parameter("FdFileName", general.FdFileName));
            // FileGroup, like the other strings here, is written only when it is non-null.
            if(general.FileGroup != null)
                EntityParameters.Add(new Parameter("FileGroup", general.FileGroup));
            EntityParameters.Add(new Parameter("FdDateCreated", general.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", general.FdDateModified.ToString("O")));
            if (general.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", general.DtoFdDataVersion.ToString()));

            return CreateItemNode(this.GetItemType().ToString(), this.InnerId.ToString());
        }

        /// <summary>
        /// Returns the stored FdFileName, or null when Entity is missing or of another type.
        /// </summary>
        internal override string GetFdFileName()
        {
            GeneralFileDto general = Entity as GeneralFileDto;
            return general == null ? null : general.FdFileName;
        }
    }
}
