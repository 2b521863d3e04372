/*
 * Immutable value pairing an object type with an item id. A default instance holds the enum's zero
 * value and Guid.Empty.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;


namespace FenteVo.PersistentStorage.Server.Manager
{

    public struct ListCoreItem
    {
        private readonly CoreObjectType _type;
        private readonly Guid _itemId;

        public CoreObjectType Type
        {
            get { return _type; }
        }

        public Guid ItemId
        {
            get { return _itemId; }
        }

        public ListCoreItem(CoreObjectType type, Guid itemId)
        {
            _type = type;
            _itemId = itemId;
        }
    }
}
