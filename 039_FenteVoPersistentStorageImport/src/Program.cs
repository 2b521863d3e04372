using System;
using FenteVo.PersistentStorage.PersistentStorageImportShared;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Import
{
    /// <summary>
    /// Start of the PS Import program: without arguments its window, with -p PATH [-newer] or -help its console mode.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            ImporterRunner.Run(args, CustomizationMode.FenteVo);
        }
    }
}
