/*
 * Exports a CurvesDto as an item node. Name, curve type, creation date and data version become
 * parameters, and CreateItemNode builds the node from them with the item type name and InnerId.
 */
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ExportCurveDto : ExportItemDto
    {
        public ExportCurveDto(PsClient psClient, System.Guid itemId) : base(psClient, itemId)
        {
        }

        public override CoreObjectType GetItemType()
        {
            return CoreObjectType.Curve;
        }

        /// <summary>
        /// Returns null, with the parameter list emptied, when Entity is not a CurvesDto.
        /// </summary>
        internal override XmlNode GetEntityNode(bool addSensitiveInfo = false)
        {
            CurvesDto curve = Entity as CurvesDto;

            EntityParameters.Clear();
            if (curve == null)
                return null;

            if (curve.Name != null)
                EntityParameters.Add(new Parameter("Name", curve.Name));
           // CurveType is written as the number from GetHashCode.
           EntityParameters.Add(new Parameter("CurveType", curve.CurveType.GetHashCode().ToString()));
            EntityParameters.Add(new Parameter("FdDateCreated", curve.FdDateCreated.ToString("O")));
            if (curve.DtoFdDataVersion != null)
                EntityParameters.Add(new Parameter("DtoFdDataVersion", curve.DtoFdDataVersion.ToString()));

            return CreateItemNode(this.GetItemType().ToString(), this.InnerId.ToString());
        }
    }
}
