using System;
using System.IO;
using FenteVo.Cooperation;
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
            // As NanoEdit's start: where the system has no common documents folder (off Windows),
            // the suite's folder is the one beside the program, so the files of field data that the
            // service hands out (its Temp folder) have full paths; its data lie there too.
            if (Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) == string.Empty)
            {
                Paths.FenteVoPcSuite = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Paths.FenteVoPcSuite);
            }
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
