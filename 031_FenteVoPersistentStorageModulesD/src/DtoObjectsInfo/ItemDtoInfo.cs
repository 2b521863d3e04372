/*
 * Twelve string keys used by data items, each equal to its member name. They cover the id, parent
 * and child links, versions, UTC storage dates, flags and field data.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ItemDtoInfo
    {
        //data item dtos 
        public const string Id = "Id";
        public const string Parents = "Parents";
        public const string Childs = "Childs";
        public const string ItemDtoVersion = "ItemDtoVersion";
        public const string MyVersion = "MyVersion";
        public const string StorageCreateDateUtc = "StorageCreateDateUtc";
        public const string StorageModifiedDateUtc = "StorageModifiedDateUtc";
        public const string IsDefault = "IsDefault";
        public const string FieldData = "FieldData";
        public const string Item = "Item";
        /// <summary>
        /// Parent and Parents are separate keys with different text.
        /// </summary>
        public const string Parent = "Parent";
        public const string IsUnique = "IsUnique";
    }
    
}
