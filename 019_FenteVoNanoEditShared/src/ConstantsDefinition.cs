/*
 * Gathers string constants for XML attribute names and settings item names, one rule constant and
 * the kinds of settings value.
 */
namespace FenteVo.NanoEdit.Shared
{
  /// <summary>
  /// XML names are case-sensitive, so a change of case here stops matching attributes written with
  /// the old spelling; ApplicationBranch and ControllerId are PascalCase while the rest are lower
  /// case.
  /// </summary>
  internal static class XmlAttributes
  {
    public const string ApplicationBranch = "ApplicationBranch";
    public const string Code = "code";
    public const string ControllerId = "ControllerId";
    public const string Text = "text";
    public const string Type = "type";
    public const string Operator = "operator";
    public const string State = "state";
    public const string Name = "name";
    public const string TranslateName = "trname";
    public const string Group = "group";
    public const string TranslateGroup = "trgroup";
    public const string Version = "version";
    public const string ReleaseDate = "releasedate";
    public const string FlashAddress = "flashaddress";
    public const string FlashAddressCrypted = "flashaddressc";
    public const string DisableReset = "disablereset";
    public const string IconCode = "iconcode";
    public const string IconCodeChild = "iconcodechild";
    public const string ToolTip = "tooltip";
    public const string TopicId = "topicid";
    public const string TopicIdChld = "topicidchild";
    public const string ApplicationHelp = "applicationhelp";
    public const string Key = "key";
    public const string FileName = "filename";
    public const string FileNameInverted = "filenameinverted";
    public const string Hwid = "hwid";
    public const string Picture = "picture";
    public const string Color = "color";
    public const string Identifier = "id";
    public const string Branch = "branch";
    public const string Pid = "pid";
    public const string PidDfu = "piddfu";
  }

  internal static class RulesConstants
  {
    public const int All = -1;
  }

  /// <summary>
  /// Most members share their name with a default in DefaultSettingsValues, for example
  /// FirmwareExtension here and .nfw there; the string values are camelCase and matched exactly.
  /// </summary>
  internal struct ItemNameDefinition
  {
    public const string ShowLaiSelectorInCurveEdit = "showLAISelectorInCurveEdit";
    public const string EnableConsumptionHiddenSetpoint = "enableComsuptionHiddenSetpoint";
    public const string EnableNumberOfStartsHiddenSetpoint = "enableNumberOfStartsHiddenSetpoint";
    public const string EnableApmSerialNumberHiddenSetpoints = "enableAPMSerialNumberHiddenSetpoints";
    public const string FirmwareExtension = "firmwareExtension";
    public const string ArchiveExtension = "archiveExtension";
    public const string PackageExtension = "packageExtension";
    public const string PanelCaptionBackColor = "panelCaptionBackColor";
  }

  /// <summary>
  /// Bool and Text match the two kinds of default in DefaultSettingsValues, bool constants and
  /// string constants.
  /// </summary>
  public enum SettingsXmlType
  {
    Bool,
    Text
  }
}
