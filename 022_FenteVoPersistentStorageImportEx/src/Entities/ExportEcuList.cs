/*
 * Turns an ECU list record into an XML entity node for export. GetEntityNode clears and refills
 * EntityParameters from the EcuListDto, then builds the node with CreateItemNode from the item
 * type name and InnerId.
 */
using System;
using System.Xml;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.PSClient;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportEcuList : ExportItemDto
    {
        public ExportEcuList(PsClient psClient, Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.EcuList;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var testData = Entity as EcuListDto;
            // Clearing happens before the type check, so a non-EcuListDto entity yields null and
            // an empty parameter list.
            EntityParameters.Clear();
            if (testData == null)
                return null;

            if (testData.EcuListName != null)
                EntityParameters.Add(new Parameter("EcuListName", testData.EcuListName));
            EntityParameters.Add(new Parameter("EcuListType", testData.EcuListType.ToString()));
            // "O" round-trip format keeps the full date and time.
            EntityParameters.Add(new Parameter("FdDateCreated", testData.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", testData.FdDateModified.ToString("O")));
            // The version parameter is omitted when it is null.
            if (testData.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", testData.DtoFdDataVersion.ToString()));

            return CreateItemNode(GetItemType().ToString(), InnerId.ToString());
        }
    }
}
