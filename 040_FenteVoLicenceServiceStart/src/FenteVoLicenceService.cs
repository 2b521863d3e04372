/*
 * Ties the shared licence service base to the FenteVo customization: Main passes Run a factory for
 * this class, whose constructor sets ServiceName from Name, the same constant the installer
 * registers.
 */
using FenteVo.LicenceService.WinServiceShared;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.LicenceService.Start
{
    /// <summary>
    /// The licence and data-collection Windows service of the FenteVo suite.
    /// </summary>
    public class FenteVoLicenceService : LicenceServiceBase
    {
        public const string Name = "FenteVoLicenceService";

        public FenteVoLicenceService()
        {
            ServiceName = Name;
        }

        protected override CustomizationMode CustomizationMode => CustomizationMode.FenteVo;

        public static void Main(string[] args)
        {
            Run(args, () => new FenteVoLicenceService());
        }
    }
}
