namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    /// <summary>
    /// Field keys for an Image item. ImageType holds an ImageUseTypes value.
    /// </summary>
    public static class ImageDtoInfo
    {
        public const string Name = "Name";
        public const string Description = "Description";
        public const string ImageType = "ImageType";
    }
}
