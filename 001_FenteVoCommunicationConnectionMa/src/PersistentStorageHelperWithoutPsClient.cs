using System.IO;
using FenteVo.Controller.Archives;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
    /// <summary>
    /// Temporary, until the PS client (025) is in the build and PersistentStorageHelper.cs is compiled
    /// instead: behaves as PersistentStorageHelper does when no PS server answers (nothing found, nothing stored).
    /// </summary>
    public static class PersistentStorageHelper
    {
        public static byte[] GetConfiguration(ControllerType controllerType, SerialNumber serialNumber, uint? expectedConfigurationCrc, uint? expectedConfigurationLength) => null;

        public static BinaryHistory GetHistory(ControllerType controllerType, SerialNumber serialNumber, uint? expectedConfigurationCrc, uint? expectedConfigurationLength) => null;

        public static void SaveArchive(ControllerType controllerType, SerialNumber serialNumber, uint configurationCrc, uint configurationLength,
            Controller.Configuration.ApplicationInfo applicationInfo, Controller.Entities.Identification identification, Stream archive)
        {
        }
    }
}
