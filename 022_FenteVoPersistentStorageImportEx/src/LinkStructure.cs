using System;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport
{
    /// <summary>
    /// Link to a stored item given by its type and id.
    /// </summary>
    public struct LinkStructure
    {
        public CoreObjectType Type;
        public Guid ID;
    }
}
