/*
 * Exports a DictionaryDto as an item node built from flat parameters. List fields, such as the
 * language ids and supported controllers, become repeated parameters with one entry per element.
 * CreateItemNode then builds the node from them with the item type name and InnerId.
 */
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportDictionaryDto : ExportItemDto
    {
        public ExportDictionaryDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Dictionary;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            DictionaryDto dictionaryDto = Entity as DictionaryDto;

            EntityParameters.Clear();
            if (dictionaryDto == null)
                return null;
            if (dictionaryDto.Name != null)
                EntityParameters.Add(new Parameter("Name", dictionaryDto.Name));
            if (dictionaryDto.DictLanguageLcid != null)
            {
                // A dictionary with languages 1033 and 1031 yields two DictLanguageLcid parameters
                // in that order; a null list yields none.
                foreach (int lcid in dictionaryDto.DictLanguageLcid)
                {
                    EntityParameters.Add(new Parameter("DictLanguageLcid", lcid.ToString()));
                }
            }
            EntityParameters.Add(new Parameter("SourceLangLcid", dictionaryDto.SourceLangLcid.ToString()));
            EntityParameters.Add(new Parameter("CodePage", dictionaryDto.CodePage.ToString()));
            // FormatType is written as its GetHashCode number, and CodePage and SourceLangLcid as
            // their numeric text.
            EntityParameters.Add(new Parameter("FormatType", dictionaryDto.FormatType.GetHashCode().ToString()));
            if (dictionaryDto.FormatVersion != null)
                EntityParameters.Add(new Parameter("FormatVersion", dictionaryDto.FormatVersion.ToString()));
            EntityParameters.Add(new Parameter("FdDateCreated", dictionaryDto.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", dictionaryDto.FdDateModified.ToString("O")));
            if (dictionaryDto.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", dictionaryDto.DtoFdDataVersion.ToString()));

            // Three states are kept apart here. A null list writes nothing, an empty list writes
            // one SuppControllers parameter with a null value, and a list such as {3, 7} writes
            // "3" and "7".
            if (dictionaryDto.SuppControllers != null)
            {
                if (dictionaryDto.SuppControllers.Count == 0)
                    EntityParameters.Add(new Parameter("SuppControllers", null));
                foreach (byte ctrl in dictionaryDto.SuppControllers)
                {
                    EntityParameters.Add(new Parameter("SuppControllers", ctrl.ToString()));
                }
            }

            return CreateItemNode(this.GetItemType().ToString(), this.InnerId.ToString());
        }
    }
}
