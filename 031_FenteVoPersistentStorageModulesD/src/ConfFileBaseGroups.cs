/*
 * Thirteen string constants name groups of configuration files, and each value is spelled the same
 * as its member name. Because they are const, every assembly that references them gets a
 * compiled-in copy of the value, so changing a value needs those assemblies rebuilt.
 */
namespace FenteVo.PersistentStorageModules.Dto
{
    public static class ConfFileBaseGroups
    {
        public const string ConfigFiles = "ConfigFiles";
        public const string ControllerIcons = "ControllerIcons";
        public const string ControllerPanelImages = "ControllerPanelImages";
        public const string ControllerInfo = "ControllerInfo";
        public const string HowToResources = "HowToResources";
        public const string SimpleClassificationFiles = "SimpleClassificationFiles";
        public const string ModuleFwPicture = "ModuleFwPicture";
        public const string ModuleFwDescription = "ModuleFwDescription";
        public const string EcuContrSpecFile = "EcuContrSpecFile";
        public const string CommunicationServiceConfigFiles = "CommunicationServiceConfigFiles";
        public const string XmlWithWebLinks = "XmlWithWebLinks";
        public const string PlcAdapterConfigFiles = "PlcAdapterConfigFiles";
        public const string ModulePictureForPosition = "ModulePictureForPosition";
    }
}
