namespace FenteVo.PersistentStorage.Server.PasswordManager
{
    public static class PmConstants
    {
        /// <summary>
        /// Result of the last password manager operation.
        /// </summary>
        public enum PmOperationStatus
        {
            Successfull = 0,
            NullPS,
            NotReadyPS,
            ModuleNotRegistered,
            ItemEmpty,
            ItemNotFound,
            AesError,
            PersistentStorageError
        }
    }
}
