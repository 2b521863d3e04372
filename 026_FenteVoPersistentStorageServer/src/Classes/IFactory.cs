/*
 * Declares what the server can ask of each factory: add, update, delete and select items, save the
 * index, link and unlink parents and children, and read or store an item's field data as bytes or
 * as a file. Parent and child sets are maps from object type to lists of items.
 */
using System;
using System.Collections.Generic;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.Classes
{
    public interface IFactory
    {
        bool Add(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, byte[] fieldData = null);
        bool Update(object item, byte[] fieldData = null);
        bool Delete(Guid itemId);
        List<object> Select(object preObject);
        bool SaveIndex();
        bool GetFieldDataByGuid(out byte[] fieldData, Guid itemId);
        Exception GetLastException();
        bool AddParents(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> parents);
        bool AddChilds(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> childs);
        bool DelParents(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> parents);
        bool DelChilds(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> childs);
        ItemDto TransformId(Guid itemId);
        bool GetFieldDataAsFile(Guid itemId, out string filePath);
        bool SaveFieldDataAsFile(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, string filePath = null);
    }

    /// <summary>
    /// Flags lets the values combine bitwise, e.g. J1939 | J1587 gives 3.
    /// </summary>
    [Flags]
    public enum ItemType
    {
        J1939 = 1,
        J1587 = 2
    }
}
