/*
 * Names of XML elements and attributes for a config file listing modules, each with an id,
 * extension and uri, and item elements with ids.
 */
namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    internal static class PSConfigXmlFile
    {
        public const string TagModules = @"modules";
        public const string TagModule = @"module";
        public const string AttModuleID = @"moduleId";
        public const string AttModuleExt = @"extension";
        public const string AttModuleUri = @"uri";
        public const string TagItem = @"item";
        public const string AttItemID = @"itemId";
    }
}
