/*
 * Keys for one supported controller identity: the four identity fields, a version key, and a
 * validation key for each field.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class SuppControllerIdInfo
    {
        public const string ControllerType = "ControllerType";
        public const string ApplicationType = "ApplicationType";
        public const string ApplicationBranch = "ApplicationBranch";
        public const string ApplicationVersion = "ApplicationVersion";
        public const string SuppIdVersion = "SuppIdVersion";
        /// <summary>
        /// Each Validation key is its field's key with the suffix Validation added; for example,
        /// ControllerType gives ControllerTypeValidation.
        /// </summary>
        public const string ControllerTypeValidation = "ControllerTypeValidation";
        public const string ApplicationTypeValidation = "ApplicationTypeValidation";
        public const string ApplicationBranchValidation = "ApplicationBranchValidation";
        public const string ApplicationVersionValidation = "ApplicationVersionValidation";
    }
}
