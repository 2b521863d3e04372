/*
 * Six string key constants, each valued as its own member name. MyVersion appears with the same
 * text in several other key classes.
 */
using System;

namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ArchiveConnectedModuleInfo
    {
        public const string Index = "Index";
        public const string Type = "Type";
        public const string SwVersion = "SwVersion";
        public const string HwVersion = "HwVersion";
        public const string Address = "Address";
        public const string MyVersion = "MyVersion";
    }
}
