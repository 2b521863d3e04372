/*
 * Exports a ControlWindowDto. Its text, version and display fields are flattened into
 * EntityParameters, and the base class's GetEntityNode builds the node from them.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportControlWindowDto : DataExportControllerIdDto
    {
        public ExportControlWindowDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.ControlWindow;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            ControlWindowDto ctrlWindow = Entity as ControlWindowDto;

            EntityParameters.Clear();

            // A missing entity, or one that is not a ControlWindowDto, still goes to the base
            // GetEntityNode with the parameter list just emptied, rather than returning null.
            if (ctrlWindow == null)
                return base.GetEntityNode(addSensitiveInfo);
            if (ctrlWindow.Name != null)
                EntityParameters.Add(new Parameter("Name", ctrlWindow.Name));
            if (ctrlWindow.CharacterSet != null)
                EntityParameters.Add(new Parameter("CharacterSet", ctrlWindow.CharacterSet));
            if (ctrlWindow.SuppDisplays != null)
            {
                // Each supported display id becomes its own repeated SuppDisplays parameter; a
                // null list writes none.
                foreach (int supp in ctrlWindow.SuppDisplays)
                {
                    EntityParameters.Add(new Parameter("SuppDisplays", supp.ToString()));
                }
            }
            EntityParameters.Add(new Parameter("FdDateCreated", ctrlWindow.FdDateCreated.ToString("O")));
            // Version fields are optional and are written as their ToString form only when
            // present.
            if (ctrlWindow.LibraryVersion != null)
                EntityParameters.Add(new Parameter("LibraryVersion", ctrlWindow.LibraryVersion.ToString()));
            if (ctrlWindow.MinAppVersion != null)
                EntityParameters.Add(new Parameter("MinAppVersion", ctrlWindow.MinAppVersion.ToString()));
            if (ctrlWindow.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", ctrlWindow.DtoFdDataVersion.ToString()));
            // FdLanguageLcid, like FdDateCreated, is a value field and is always written.
            EntityParameters.Add(new Parameter("FdLanguageLcid", ctrlWindow.FdLanguageLcid.ToString()));


            return base.GetEntityNode(addSensitiveInfo);
        }
    }
}
