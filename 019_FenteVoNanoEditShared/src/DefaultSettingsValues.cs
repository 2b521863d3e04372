/*
 * Default values for the settings items named in ItemNameDefinition: four flags, three file
 * extensions with leading dots and a caption color given by name.
 */
namespace FenteVo.NanoEdit.Shared
{
  internal struct DefaultSettingsValues
  {
    public const bool ShowLaiSelectorInCurveEdit = true;
    public const bool EnableComsuptionHiddenSetpoint = false;
    public const bool EnableNumberOfStartsHiddenSetpoint = false;
    public const bool EnableApmSerialNumberHiddenSetpoints = false;
    public const string FirmwareExtension = ".nfw";
    public const string ArchiveExtension = ".ain";
    public const string PackageExtension = ".nca";
    public const string PanelCaptionBackColor = "Red";
  }
}
