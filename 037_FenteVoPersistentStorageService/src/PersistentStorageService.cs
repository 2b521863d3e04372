using System;
using FenteVo.PersistentStorage.PersistentStorageServiceShared;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Service
{
    /// <summary>
    /// The persistent storage Windows service of the FenteVo suite.
    /// </summary>
    public class PersistentStorageService : PsServiceBase
    {
        public const string Name = "FenteVoPersistentStorage";

        public PersistentStorageService()
        {
            ServiceName = Name;
        }

        public override CustomizationMode CustomizationMode => CustomizationMode.FenteVo;

        public static void Main(string[] args)
        {
            // A service starts in the system folder; the settings name files beside the program.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Run(args, () => new PersistentStorageService());
        }
    }
}
