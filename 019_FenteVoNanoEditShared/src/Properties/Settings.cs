/*
 * Stores the window's user-scoped settings through ApplicationSettingsBase, in one shared instance
 * reached through Default. Each property reads and writes the settings indexer under a key equal
 * to its own name. When nothing is stored, its DefaultSettingValue string is converted to the
 * property's type. A property read therefore returns either the saved user value or that default,
 * and changes persist only when the settings are saved.
 */
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace FenteVo.NanoEdit.Shared.Properties
{
    /// <summary>
    /// User settings of the NanoEdit window: its size, place and state, the splitters, the column
    /// widths of the views and the language (a two-letter region name).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance for use from more than one thread; it is built once,
        /// when the class is first used.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// The settings start as this version's defaults, with nothing to carry over. (Mono's
        /// Upgrade empties the string settings not yet read.)
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UpgradeRequired { get { return (bool)this["UpgradeRequired"]; } set { this["UpgradeRequired"] = value; } }

        /// <summary>
        /// The default string is converted by the Size converter: "960, 800" is width 960 and
        /// height 800. The indexer key must match the property name, or the value goes to a
        /// different setting.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("960, 800")]
        public Size MainFormSize { get { return (Size)this["MainFormSize"]; } set { this["MainFormSize"] = value; } }

        /// <summary>
        /// "100, 100" is converted to the point X 100, Y 100.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100, 100")]
        public Point MainFormLocation { get { return (Point)this["MainFormLocation"]; } set { this["MainFormLocation"] = value; } }

        /// <summary>
        /// "Normal" is parsed to FormWindowState.Normal; a maximized or minimized state is restored
        /// from the saved value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public FormWindowState MainFormWindowState { get { return (FormWindowState)this["MainFormWindowState"]; } set { this["MainFormWindowState"] = value; } }

        /// <summary>
        /// The position of the configuration view's splitter, 250 until the user moves it.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("250")]
        public int MainFormConfigurationSplitter { get { return (int)this["MainFormConfigurationSplitter"]; } set { this["MainFormConfigurationSplitter"] = value; } }

        /// <summary>
        /// A two-letter region name, as opposed to a full culture name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("GB")]
        public string Language { get { return (string)this["Language"]; } set { this["Language"] = value; } }

        [UserScopedSetting, DefaultSettingValue("400")]
        public int CurvesSplitterPosition { get { return (int)this["CurvesSplitterPosition"]; } set { this["CurvesSplitterPosition"] = value; } }

        /// <summary>
        /// Column widths of the archive information list: name 200, value 300.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("200")]
        public int ArchiveInfoColumnNameWidth { get { return (int)this["ArchiveInfoColumnNameWidth"]; } set { this["ArchiveInfoColumnNameWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("300")]
        public int ArchiveInfoColumnValueWidth { get { return (int)this["ArchiveInfoColumnValueWidth"]; } set { this["ArchiveInfoColumnValueWidth"] = value; } }

        /// <summary>
        /// Column widths of the firmware update list, one setting per column; each default applies
        /// until the user resizes that column.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("200")]
        public int FirmwareUpdateColNameWidth { get { return (int)this["FirmwareUpdateColNameWidth"]; } set { this["FirmwareUpdateColNameWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("80")]
        public int FirmwareUpdateColVersionWidth { get { return (int)this["FirmwareUpdateColVersionWidth"]; } set { this["FirmwareUpdateColVersionWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int FirmwareUpdateColReleaseDateWidth { get { return (int)this["FirmwareUpdateColReleaseDateWidth"]; } set { this["FirmwareUpdateColReleaseDateWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("200")]
        public int FirmwareUpdateColFileNameWidth { get { return (int)this["FirmwareUpdateColFileNameWidth"]; } set { this["FirmwareUpdateColFileNameWidth"] = value; } }

        [UserScopedSetting, DefaultSettingValue("150")]
        public int FirmwareUpdateColArchiveWidth { get { return (int)this["FirmwareUpdateColArchiveWidth"]; } set { this["FirmwareUpdateColArchiveWidth"] = value; } }
    }
}
