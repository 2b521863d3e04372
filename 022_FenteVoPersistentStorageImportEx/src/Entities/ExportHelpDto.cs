/*
 * Exports a HelpDto that has a file on disk. HasSpecialData reports true, GetFdFileName takes the
 * bare file name from FdFileSystemPath, and SaveSpecialFdHere copies that file into a target
 * folder under the same name. Parameters are built here, and the base GetEntityNode builds the
 * node.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.IO;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportHelpDto : DataExportSuppContollerIds
    {
        internal override bool HasSpecialData
        {
            get { return true; }
        }

        public ExportHelpDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Help;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            HelpDto help = Entity as HelpDto;
            EntityParameters.Clear();
            EntityInnerTypes.Clear();
            if (help == null)
                return null;

            if (help.Name != null)
                EntityParameters.Add(new Parameter("Name", help.Name));
            if (help.FdFileName != null)
                EntityParameters.Add(new Parameter("FdFileName", help.FdFileName));
            if(help.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", help.DtoFdDataVersion.ToString()));
            EntityParameters.Add(new Parameter("FdDateCreated", help.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdLanguageLcid", help.FdLanguageLcid.ToString()));

            return base.GetEntityNode(addSensitiveInfo);
        }

        /// <summary>
        /// Path.GetFileName drops the folder part, so a path ending in help\guide.chm gives
        /// guide.chm.
        /// </summary>
        internal override string GetFdFileName()
        {
            HelpDto helpDto = Entity as HelpDto;
            return helpDto == null ? null : Path.GetFileName(helpDto.FdFileSystemPath);
        }

        /// <summary>
        /// Returns false without copying when Entity is not a HelpDto. Otherwise it returns the
        /// result of ImportUtils.RemoveDirAndCopy, whose target is path combined with the name from
        /// GetFdFileName.
        /// </summary>
        internal override bool SaveSpecialFdHere(string path)
        {
            HelpDto helpDto = Entity as HelpDto;
            return helpDto != null &&
                ImportUtils.RemoveDirAndCopy(helpDto.FdFileSystemPath, Path.Combine(path, GetFdFileName()));
        }
    }
}
