/*
 * Gives access to stored curves through the inherited item operations, using one singleton
 * instance. Curves are listed as input or output, and their bytes are fetched by item or Guid.
 * DTOs can be created, added, updated, deleted or saved, and each call resolves its storage client
 * from the optional LiteEdit client.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class CurveHelper: BaseLiteEditHelperClass
    {

        protected override CoreObjectType DataType => CoreObjectType.Curve;

        private static readonly CurveHelper Instance = new CurveHelper();

        private CurveHelper() { }

        public static CurveHelper GetInstance()
        {
            return Instance;
        }

        public List<CurvesDto> GetInputCurves(LiteEditClient leClient = null)
        {
            // Output curves and any other CurveTypes value are excluded here.
            Func<CurvesDto, bool> filter = t => t.CurveType == CurveTypes.Input;
            return GetItems(filter, GetPsClientFromLiteEditClient(leClient));
        }

        public List<CurvesDto> GetOutputCurves(LiteEditClient leClient = null)
        {
            Func<CurvesDto, bool> filter = t => t.CurveType == CurveTypes.Output;
            return GetItems(filter, GetPsClientFromLiteEditClient(leClient));
        }

        public byte[] GetCurveData(CurvesDto item, LiteEditClient leClient = null)
        {
            return GetCurveData(item.Id, leClient);
        }

        public byte[] GetCurveData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Builds a non-default input curve DTO stamped with the current UTC time. Nothing is
        /// stored until it is passed to a save or add method.
        /// </summary>
        public CurvesDto CreateInputCurveDto(string name, Version formatVersion)
        {
            var createRes = new CurvesDto() { IsDefault = false, Name = name, DtoFdDataVersion = formatVersion, FdDateCreated = DateTime.UtcNow, CurveType = CurveTypes.Input };
            return createRes;
        }

        public bool AddCurve(string name, CurveTypes type, Version version, byte[] fieldData, LiteEditClient leClient = null)
        {
            // The creation time is taken in UTC, matching CreateInputCurveDto.
            var dto = new CurvesDto() { Name = name, CurveType = type, DtoFdDataVersion = version, FdDateCreated = DateTime.UtcNow };
            return AddCurve(dto, fieldData, leClient);
        }

        public bool AddCurve(CurvesDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteCurve(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateCurve(CurvesDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Passes AddCurve and UpdateCurve as the add and update steps of the inherited SaveItem.
        /// On success it returns the DTO's Id as it stands after the save, otherwise Guid.Empty.
        /// </summary>
        public Guid SaveInputCurve(CurvesDto item, byte[] data, LiteEditClient leClient = null)
        {
            if (SaveItem(item, data, AddCurve, UpdateCurve, leClient))
            {
                return item.Id;
            }
            else
            {
                return Guid.Empty;
            }
        }

        public Guid SaveInputCurveAs(string name, CurvesDto item, byte[] data, LiteEditClient leClient = null)
        {
            // Renames the caller's DTO before saving, so the new name stays on the object even if
            // the save fails. Only the add step is passed to SaveItemAs.
            item.Name = name;
            if (SaveItemAs(item, data, AddCurve, leClient))
            {
                return item.Id;
            }
            else
            {
                return Guid.Empty;
            }
        }

    }
}
