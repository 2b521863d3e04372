using FenteVo.Cooperation;
using FenteVo.Files.EngineControlUnit.ContrSpec;
using FenteVo.GlobalShared;

namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// The controller an ECU file is filtered for, with the controller specification file that
    /// says which CONTRSPEC entries apply to it.
    /// </summary>
    public class ESFSupportInfo
    {
        public ESFSupportInfo(ContrSpecFile contrSpecFile, ControllerType controllerType, int cfgFormat, int branch, ApplicationVersion swVersion)
        {
            ContrSpecFile = contrSpecFile;
            ControllerType = controllerType;
            CfgFormat = cfgFormat;
            Branch = branch;
            SwVersion = swVersion;
        }

        public ContrSpecFile ContrSpecFile { get; private set; }
        public ControllerType ControllerType { get; private set; }
        public int CfgFormat { get; private set; }
        public int Branch { get; private set; }
        public ApplicationVersion SwVersion { get; private set; }

        public bool Supports(string contrSpecID)
        {
            return ContrSpecFile.FindContrSpec(ControllerType, CfgFormat, Branch, SwVersion, contrSpecID) != null;
        }
    }
}
