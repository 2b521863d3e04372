/*
 * Exports a template entity: name, dates, preview, data version and order become parameters, and
 * the base class DataExportSuppContollerIds finishes the node. Both lists are cleared first, so
 * every call rebuilds them from scratch.
 */
using System;
using System.Text;
using System.Xml;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportTemplateDto : DataExportSuppContollerIds
    {
        public ExportTemplateDto(PsClient psClient, Guid itemId)
            : base(psClient, itemId)
        {
        }

        #region implementation
        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Template;
        }

        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            var dto = Entity as TemplateDto;
            EntityParameters.Clear();
            EntityInnerTypes.Clear();
            if (dto == null)
            {
                return null;
            }

            if (dto.Name != null)
            {
                EntityParameters.Add(new Parameter("Name", dto.Name));
            }
            EntityParameters.Add(new Parameter("FdDateCreated", dto.FdDateCreated.ToString("O")));
            EntityParameters.Add(new Parameter("FdDateModified", dto.FdDateCreated.ToString("O")));
            if (dto.Preview != null)
            {
                // Preview bytes go through the same Validation.BinaryEncoding conversion as in the
                // other exporters.
                EntityParameters.Add(new Parameter("Preview", Validation.BinaryEncoding.GetString(dto.Preview)));
            }

            if (dto.DtoFdDataVersion != null)
            {
                EntityParameters.Add(new Parameter("DtoFdDataVersion", dto.DtoFdDataVersion.ToString()));
            }

            EntityParameters.Add(new Parameter("Order", dto.Order.ToString()));

            // The node itself is built by the base class's GetEntityNode from the lists filled
            // above.
            return base.GetEntityNode(addSensitiveInfo);
        }
        #endregion
    }
}
