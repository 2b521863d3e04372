/*
 * Holds the firmware, archive and package file extensions read from settings; all three stay null
 * until InitFromSettings has run, so it must be called before any of them is used.
 */
namespace FenteVo.NanoEdit.Shared
{
    public static class Extensions
    {
        public static string Firmware { get; private set; }
        public static string Archive { get; private set; }
        public static string Package { get; private set; }
        public static void InitFromSettings()
        {
            Firmware = SettingsXml.GetInstance().GetValueByNameAsString("firmwareExtension");
            Archive = SettingsXml.GetInstance().GetValueByNameAsString("archiveExtension");
            Package = SettingsXml.GetInstance().GetValueByNameAsString("packageExtension");
        }
    }
}
