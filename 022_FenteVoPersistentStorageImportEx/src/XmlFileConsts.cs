/*
 * Holds the shared names and helpers for reading and writing the import/export XML: file and
 * folder names, element tags, attribute names and value strings. It also provides small node
 * checks and parsers from text to CoreObjectType. The TransformIds delegate is the type of the
 * transform argument that import classes such as ImportBufferedArchive and ImportEcuList take in
 * their constructors.
 */
using System;
using System.Collections.Generic;
using FenteVo.PersistentStorageModules.Dto;
using System.Xml;
using System.Drawing;

namespace FenteVo.PersistentStorage.ImportExport
{
    /// <summary>
    /// Consts for processing XML files.
    /// </summary>
    public static class XmlFileConsts
    {
        internal static readonly Version MaxAllowedVersion = new Version(1, 0, 0, 2);

        #region Files

        /// <summary>
        /// Export file extension.
        /// </summary>
        internal const string XmlExtension = ".xml";
        /// <summary>
        /// Settings subfolder.
        /// </summary>
        internal const string SettingsFolder = "settings";
        /// <summary>
        /// Setting file mask.
        /// </summary>
        internal const string RecipeFileMask = "*.xml";
        /// <summary>
        /// Default export file name.
        /// </summary>
        internal const string DefaultFdFileName = "export";

        #endregion

        #region Folders

        /// <summary>
        /// Additional data subfolder.
        /// </summary>
        internal const string AdditionalDataFolder = "additionalData";

        #endregion

        #region Tags (names of the nodes)

        /// <summary>
        /// Element names used to build and find nodes; CheckNode compares against them exactly.
        /// </summary>
        internal const string TagPersistentStorageData = "PersistentStorageData";

        internal const string TagEntities = "Entities";

        /// <summary>
        /// The Entity, Parameter and InnerType tags correspond to the entity nodes and the
        /// EntityParameters and EntityInnerTypes lists that the export classes fill.
        /// </summary>
        internal const string TagEntity = "Entity";
        internal const string TagParameter = "Parameter";
        internal const string TagInnerType = "InnerType";

        internal const string TagSettingsManager = "SettingsManager";
        internal const string TagSettings = "Settings";

        internal const string TagNote = "Note";
        internal const string TagDescription = "Description";

        internal const string TagAdditionalData = "AdditionalData";
        internal const string TagMatch = "Match";
        internal const string TagEcuFiles = "EcuFiles";
        internal const string TagEcuFilePath = "EcuFilePath";

        internal const string TagImages = "Images";
        internal const string TagImagePath = "ImageFile";

        internal const string TagCurves = "Curves";
        internal const string TagCurvePath = "CurveFile";

        internal const string TagTemplates = "Templates";
        internal const string TagTemplateFile = "TemplateDescriptionFile";

        /// <summary>
        /// These template tags are upper-case, and since CheckNode is case-sensitive they must
        /// appear in exactly that case.
        /// </summary>
        internal const string TagTemplateModules = "MODULES";
        internal const string TagTemplateModule = "MODULE";
        internal const string TagTemplateCondition = "CONDITION";
        internal const string TagTemplateController = "CONTROLLER";
        internal const string TagTemplateBranch = "BRANCH";
        internal const string TagTemplateApplication = "APPLICATION";

        #endregion

        #region Attributes

        /// <summary>
        /// AttName is the attribute that CheckNodeAndName requires.
        /// </summary>
        internal const string AttName = "name";
        internal const string AttValue = "value";
        internal const string AttId = "id";
        internal const string AttVersion = "version";
        internal const string AttRemoveEntity = "removeEntity";
        internal const string AttOnlyUpdate = "onlyUpdate";
        internal const string AttIsDefault = "isDefault";
        internal const string AttUser = "user";
        internal const string AttDefaultExtension = "DefaultExtension";


        /// <summary>
        /// Short attribute names. The plain, "hi" and "lo" forms are separate attributes looked up
        /// on their own.
        /// </summary>
        internal const string AttControllerType = "type";
        internal const string AttBranch = "br";
        internal const string AttBranchHigh = "brhi";
        internal const string AttBranchLow = "brlo";
        internal const string AttSwVersion = "swver";
        internal const string AttSwVersionHigh = "swverhi";
        internal const string AttSwVersionLow = "swverlo";
        internal const string AttApplicationType = "ap";
        internal const string AttApplicationTypeHigh = "aphi";
        internal const string AttApplicationTypeLow = "aplo";

        #endregion

        #region Tag values

        /// <summary>
        /// Dto type item value
        /// </summary>
        internal const string ValItemDto = "Item";
        /// <summary>
        /// Dto item id item value
        /// </summary>
        internal const string ValItemId = "ItemId";
        /// <summary>
        /// Dto item parent item value
        /// </summary>
        internal const string ItemParent = "Parent";
        /// <summary>
        /// Dto item value item value
        /// </summary>
        internal const string ValItemValue = "ItemValue";
        /// <summary>
        /// Value strings matched as given; nothing here changes their case.
        /// </summary>
        internal const string ValProductGuid = "ProductGuid";
        internal const string Path = "Path";

        internal const string ItemType = "Type";
        internal const string FileExtension = "FileExtension";
        internal const string FilesVersion = "FilesVersion";

        /// <summary>
        /// Reserved value for the supported-controller-id setting, kept apart from real id values.
        /// </summary>
        internal const string SuppContrIdAll = "All";
        #endregion

        #region Methods

        /// <summary>
        /// Succeeds only for an element with the given tag that also carries a "name" attribute.
        /// The attribute only has to exist, so an empty name still passes.
        /// </summary>
        internal static bool CheckNodeAndName(XmlNode node, string tagName)
        {
            return CheckNode(node, tagName) && node.Attributes != null && AttributeIsOk(node.Attributes[AttName]);
        }

        /// <summary>
        /// Check name element with concrete tag.
        /// </summary>
        internal static bool CheckNode(XmlNode node, string tagName)
        {
            // The comparison is ordinal and case-sensitive against XmlNode.Name, which includes
            // any namespace prefix. Comments, text and attribute nodes never match.
            return node.NodeType == XmlNodeType.Element && node.Name == tagName;
        }

        /// <summary>
        /// Only checks for presence, not for the value's content.
        /// </summary>
        internal static bool AttributeIsOk(XmlAttribute attribute)
        {
            return attribute != null;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here: unknown text throws ArgumentException and null throws
        /// ArgumentNullException. Numeric text such as "7" parses even if no member has that value.
        /// </summary>
        internal static CoreObjectType GetCoreType(string coreTypeInText)
        {
            return (CoreObjectType)Enum.Parse(typeof(CoreObjectType), coreTypeInText);
        }

        /// <summary>
        /// Case-insensitive parse that never throws; on failure type is left as CoreObjectType.NoType
        /// and false is returned.
        /// </summary>
        internal static bool GetCoreType(string coreTypeInText, out CoreObjectType type)
        {
            // Set first so that the out value is NoType on every failure path.
            type = CoreObjectType.NoType;
            CoreObjectType result;

            // The parse ignores case, so "font" matches Font. Numeric text succeeds even for
            // values that name no member.
            if (Enum.TryParse(coreTypeInText, true, out result))
            {
                type = result;
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Callback shape for reporting a line of text, with a flag and optional foreground and
        /// background colours.
        /// </summary>
        public delegate void SetTextCallback(string text, bool date, Color? textColor, Color? backColor);

        /// <summary>
        /// Maps a list of integer links to Guid lists grouped by CoreObjectType.
        /// </summary>
        public delegate SerializableDictionary<CoreObjectType, List<Guid>> TransformIds(List<Int32> links);
    }
}
