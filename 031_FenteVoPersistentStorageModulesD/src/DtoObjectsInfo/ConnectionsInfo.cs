/*
 * String keys, each equal to its member name, for connection settings: COM port, IP address and
 * port, Airgate id and server address, serial number and MyVersion.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ConnectionsInfo
    {
        public const string ComPort = "ComPort";
        public const string IpAddress = "IpAddress";
        public const string Port = "Port";
        public const string AirgateId = "AirgateId";
        public const string AirgateServerAddress = "AirgateServerAddress";
        public const string MyVersion = "MyVersion";
        public const string SerialNumber = "SerialNumber";
    }
}
