/*
 * A factory with only the base behaviour, which on construction asks the storage to delete the
 * field data kept for its module.
 */
using System;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.Classes
{
    public class FactoryStd<T> : AFactoryStd<T> where T : ItemDto
    {
        public FactoryStd(IPersistentStorage persistentStorage, Guid module, CoreObjectType type)
            : base(persistentStorage, module, type)
        {
            persistentStorage.DeleteFieldData(module);
        }
    }
}
