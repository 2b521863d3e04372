/*
 * String keys for a connection item. Direct, Internet, Airgate and Hid repeat the ConnectionTypes
 * member names as text.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ConnectionDtoInfo
    {
        public const string Name = "Name";
        public const string ControllerAddress = "ControllerAddress";
        public const string AccessCode = "AccessCode";
        public const string User = "User";
        public const string UserPassword = "UserPassword";
        public const string Selection = "Selection";
        public const string Direct = "Direct";
        public const string Internet = "Internet";
        public const string Airgate = "Airgate";
        public const string Hid = "Hid";
        public const string AppTypeCreated = "AppTypeCreated";
        public const string IsEditedByUser = "IsEditedByUser";
        public const string ConnType = "ConnType";
        /// <summary>
        /// This is declared static rather than const, so it is a writable field read at run time.
        /// It cannot serve as a case label or attribute argument, and assigning to it changes the
        /// key for every user in the process.
        /// </summary>
        public static string EnableConnection = "EnableConnection";
    }
}
