/*
 * Imports template definitions described by a Templates XML node into the persistent storage.
 * ImportAllTemplateFiles walks the TemplateDescriptionFile children, and ImportOneTemplateFile
 * resolves each Path parameter to an XML file under the temporary import directory.
 * ImportSpecificTemplates reads that file's first MODULES element for a version and a default
 * flag. ImportedTemplatesAreHigher compares the version with stored templates of the same default
 * flag and deletes them when the import is not older. Each MODULE then becomes one TemplateDto
 * whose nested CONDITION, CONTROLLER, BRANCH and APPLICATION elements are flattened into a list of
 * SuppControllerId conditions and handed to the template importer from _importDto.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FenteVo.PersistentStorage.ImportExport.Entities;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport
{
    internal class ImportTemplates
    {
        private readonly PsClient _client;
        /// <summary>
        /// Importers keyed by object type; only the Template entry is used here, so it must be
        /// present or the dictionary indexer throws.
        /// </summary>
        private readonly Dictionary<CoreObjectType, ImportItemDto> _importDto;
        private readonly bool _overwriteOnlyByNewer;
        /// <summary>
        /// The isDefault flag of MODULES is honoured only when this is true; otherwise every
        /// imported template is stored as non-default.
        /// </summary>
        private readonly bool _isLoadFromPsi;

        /// <summary>
        /// Each access builds a new instance that matches all values, so callers can change the
        /// fields of the one they get without affecting any other condition.
        /// </summary>
        private static SuppControllerId DefaultSuppContrId => new SuppControllerId(0, 0, 0, null)
        {
            ApplicationBranchValidation = ValueValidationType.AllValues,
            ApplicationTypeValidation = ValueValidationType.AllValues,
            ControllerTypeValidation = ValueValidationType.AllValues,
            ApplicationVersionValidation = ValueValidationType.AllValues
        };

        internal ImportTemplates(Dictionary<CoreObjectType, ImportItemDto> importDto, PsClient psClient, bool overwriteOnlyByNewer = false, bool isLoadFromPsi = false)
        {
            _importDto = importDto;
            _overwriteOnlyByNewer = overwriteOnlyByNewer;
            _isLoadFromPsi = isLoadFromPsi;
            _client = psClient;
        }

        /// <summary>
        /// Stops and returns false as soon as the server is reported unresponsive or a file throws.
        /// Otherwise every file is tried, and the result is true only if each one succeeded. A
        /// null, non-Templates or empty node gives true.
        /// </summary>
        internal bool ImportAllTemplateFiles(XmlNode eslXmlNode)
        {
            bool allOk = true;

            if (eslXmlNode != null && XmlFileConsts.CheckNode(eslXmlNode, "Templates") && eslXmlNode.HasChildNodes)
            {
                foreach (XmlNode templateXmlNode in eslXmlNode.ChildNodes)
                {
                    if (!ImportFile.ServerRespond)
                    {
                        return false;
                    }

                    try
                    {
                        // allOk stays false once any file has failed, even if a later one succeeds.
                        allOk = ImportOneTemplateFile(templateXmlNode) && allOk;
                    }
                    catch (Exception e)
                    {
                        ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportTemplatesError, e.Message));
                        return false;
                    }
                }
            }

            return allOk;
        }

        /// <summary>
        /// Returns false for a node that is not a TemplateDescriptionFile with children, for a Path
        /// outside the import directory, and when no Path is given. Unknown parameter names are
        /// logged but do not fail the file; with several Path parameters the last one is used.
        /// </summary>
        private bool ImportOneTemplateFile(XmlNode templateXmlDirectory)
        {
            if (templateXmlDirectory != null && XmlFileConsts.CheckNode(templateXmlDirectory, "TemplateDescriptionFile") && templateXmlDirectory.HasChildNodes)
            {
                string templatePath = null;

                foreach (XmlNode item in templateXmlDirectory.ChildNodes)
                {
                    if (XmlFileConsts.CheckNodeAndName(item, "Parameter") && XmlFileConsts.AttributeIsOk(item.Attributes["value"]))
                    {
                        var loadedName = item.Attributes["name"].Value;
                        var loadedValue = item.Attributes["value"].Value;
                        if (loadedName.Equals("Path", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Path.Combine returns loadedValue unchanged when it is rooted, so the
                            // containment check below is what rejects absolute and ../ paths that
                            // resolve outside the directory.
                            templatePath = Path.Combine(ImportFile.TempImportDir, loadedValue);
                            if (!IsInsideImportDir(templatePath))
                            {
                                ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.EntityPathNotValid, loadedValue));
                                return false;
                            }
                        }
                        else
                        {
                            ImportUtils.LogMessage(LogLevel.Error, Resources.ImportTemplateBadParameterError);
                        }
                    }
                }

                if (templatePath == null)
                {
                    ImportUtils.LogMessage(LogLevel.Error, Resources.ImportTemplateMissingParameterError);
                    return false;
                }

                return ImportSpecificTemplates(templatePath);
            }

            return false;
        }

        private bool ImportSpecificTemplates(string templatePath)
        {
            // Load sits outside the try block, so a missing or malformed file throws to
            // ImportAllTemplateFiles, which logs it and stops the whole import.
            var doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Load(templatePath);
            ImportUtils.LogMessage(LogLevel.Info, string.Format(Resources.ImportFileLoadOK, templatePath));

            bool allOk = true;

            try
            {
                // 6. tady je pro kazdy pripad jedna <MODULES> - je zapotrebi si zde precist a definit verzi a zda je defaultni + dale se v ni nachazeji kontroly - <CONDITION> a <MODULE>
                var modulesNode = doc.GetElementsByTagName("MODULES").Item(0);
                // Both attributes must be present. version must then parse as a System.Version and
                // isDefault as a boolean; otherwise the parse throws and the outer catch logs it.
                if (modulesNode == null || !XmlFileConsts.AttributeIsOk(modulesNode.Attributes["version"]) || !XmlFileConsts.AttributeIsOk(modulesNode.Attributes["isDefault"]))
                {
                    ImportUtils.LogMessage(LogLevel.Error, Resources.ImportTemplateModulesMissing);
                    return false;
                }

                var version = Version.Parse(modulesNode.Attributes["version"].Value);
                var isDefault = bool.Parse(modulesNode.Attributes["isDefault"].Value) && _isLoadFromPsi;

                // 7. tady se uz muzeme zeptat na seznam aktualne defaultnich sablon a v pripade, ze z nich vsechny mnou nactene jsou vice nez aktualni, tak je smazat.
                if (!ImportedTemplatesAreHigher(version, isDefault))
                {
                    // An import older than what is stored is skipped but still counts as success.
                    return true;
                }

                // Order values count only modules that imported successfully, so they stay
                // contiguous: if the second of three modules fails, the first gets 0 and the third
                // gets 1.
                int templateOrderId = 0;

                // 8. tady projdu vsechny <MODULE> - od nich si ziskam nazev souboru fd a k nemu pak <CONDITION> z modulu a pridam importDto a dalsi pracuje ImportItems
                foreach (XmlNode childNode in modulesNode.ChildNodes)
                {
                    try
                    {
                        // Module file names are resolved relative to the folder of the template
                        // description file, not the import root.
                        var moduleOk = ImportSpecificTemplateModule(childNode, version, isDefault, templateOrderId, Path.GetDirectoryName(templatePath));
                        allOk = moduleOk && allOk;
                        if (moduleOk)
                        {
                            templateOrderId++;
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception in one module ends the whole file at once, unlike a false
                        // result, which lets the remaining modules run.
                        ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportTemplateModuleError, templateOrderId, e.Message));
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportTemplateModulesError, e.Message));
                return false;
            }

            return allOk;
        }

        /// <summary>
        /// Looks only at stored templates with the same IsDefault value. Returns true when there
        /// are none and false when the newest stored version is higher. Otherwise it deletes all of
        /// them and returns whether every delete succeeded. Example: stored 1.2 and 1.5 with an
        /// import of 1.4 gives false; an import of 1.5 deletes both.
        /// </summary>
        private bool ImportedTemplatesAreHigher(Version version, bool isDefault)
        {
            var templates = _client.Select(CoreObjectType.Template, (Func<TemplateDto, bool>)(x => x.IsDefault == isDefault))?.Select(x => x as TemplateDto).ToList();
            if (templates == null || templates.Count == 0)
            {
                return true;
            }

            var maxVersion = templates.Max(x => x.DtoFdDataVersion);
            if (version < maxVersion)
            {
                return false;
            }

            bool allOk = true;
            foreach (var item in templates)
            {
                allOk = _client.Del(CoreObjectType.Template, item.Id) && allOk;
            }

            return allOk;
        }

        /// <summary>
        /// Returns false when the node fails the MODULE check, when its file lies outside the
        /// import directory, or when the file is missing. With children, only the first CONDITION
        /// element that itself has children is used, and its result is returned directly; if no
        /// child qualifies, the module fails. A MODULE without children gets one condition that
        /// matches all values.
        /// </summary>
        private bool ImportSpecificTemplateModule(XmlNode oneTemplate, Version version, bool isDefault, int orderId, string directoryPath)
        {
            if (oneTemplate != null && XmlFileConsts.CheckNodeAndName(oneTemplate, "MODULE"))
            {
                var filePath = oneTemplate.Attributes["name"].Value;
                var absolutePath = Path.Combine(directoryPath, filePath);
                if (!IsInsideImportDir(absolutePath))
                {
                    ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.EntityPathNotValid, filePath));
                    return false;
                }

                if (!File.Exists(absolutePath))
                {
                    ImportUtils.LogMessage(LogLevel.Info, string.Format(Resources.ImportTemplates_MissingFile, filePath));
                    return false;
                }

                if (oneTemplate.HasChildNodes)
                {
                    foreach (XmlNode templateContent in oneTemplate.ChildNodes)
                    {
                        if (XmlFileConsts.CheckNode(templateContent, "CONDITION") && templateContent.HasChildNodes)
                        {
                            var suppControllerIds = new List<SuppControllerId>();

                            foreach (XmlNode child in templateContent.ChildNodes)
                            {
                                suppControllerIds.AddRange(LoadControllerConditions(child));
                            }

                            // An empty CONDITION still yields one all-values condition, so a
                            // template is never stored with an empty condition list.
                            CheckForAddingDefault(suppControllerIds);

                            return ImportOneTemplateCondition(suppControllerIds, version, isDefault, orderId, absolutePath);
                        }
                    }
                }
                else
                {
                    return ImportOneTemplateCondition(new List<SuppControllerId> { DefaultSuppContrId }, version, isDefault, orderId, absolutePath);
                }
            }

            return false;
        }

        /// <summary>
        /// Every condition built from the BRANCH children gets this controller's type and
        /// validation. Example: CONTROLLER type=3 holding BRANCH br=2 with APPLICATION ap=5 and
        /// APPLICATION aplo=7 yields two conditions. Both have controller 3 Equal and branch 2
        /// Equal; one has application 5 Equal and the other 7 LowerThan.
        /// </summary>
        private List<SuppControllerId> LoadControllerConditions(XmlNode controllerNode)
        {
            var suppControllers = new List<SuppControllerId>();

            if (controllerNode != null && XmlFileConsts.CheckNode(controllerNode, "CONTROLLER") && controllerNode.HasChildNodes && XmlFileConsts.AttributeIsOk(controllerNode.Attributes["type"]))
            {
                var textValue = controllerNode.Attributes["type"].Value;
                byte controllerType;
                ValueValidationType validationType;
                // A type of All matches every controller; any other text is parsed as a byte, and
                // text that does not parse gives 0 with EqualValue.
                SetAttributes(textValue, () => TryParseByte(textValue), ValueValidationType.EqualValue, out controllerType, out validationType);

                foreach (XmlNode childNode in controllerNode.ChildNodes)
                {
                    suppControllers.AddRange(LoadBranchConditions(childNode));
                }

                CheckForAddingDefault(suppControllers);

                foreach (var suppControl in suppControllers)
                {
                    suppControl.ControllerType = controllerType;
                    suppControl.ControllerTypeValidation = validationType;
                }
            }

            return suppControllers;
        }

        /// <summary>
        /// A BRANCH without children returns an empty list, so its attributes go unused and the
        /// CONTROLLER level falls back to its default. The branch number and the software version
        /// are each read from one of the exact, lower or higher attribute forms.
        /// </summary>
        private List<SuppControllerId> LoadBranchConditions(XmlNode branchNode)
        {
            var suppControllers = new List<SuppControllerId>();

            if (branchNode != null && XmlFileConsts.CheckNode(branchNode, "BRANCH") && branchNode.HasChildNodes)
            {
                int value;
                ValueValidationType equal;
                GetValidationValue(branchNode.Attributes, "br", "brlo", "brhi", out value, out equal, TryParseInt);
                Version swVer;
                ValueValidationType swVal;
                GetValidationValue(branchNode.Attributes, "swver", "swverlo", "swverhi", out swVer, out swVal,
                    TryParseVersion);

                foreach (XmlNode childNode in branchNode.ChildNodes)
                {
                    suppControllers.AddRange(LoadApplicationConditions(childNode));
                }

                CheckForAddingDefault(suppControllers);

                foreach (var suppControl in suppControllers)
                {
                    suppControl.ApplicationBranch = value;
                    suppControl.ApplicationBranchValidation = equal;
                    suppControl.ApplicationVersion = swVer;
                    suppControl.ApplicationVersionValidation = swVal;
                }
            }

            return suppControllers;
        }

        /// <summary>
        /// Only a childless APPLICATION element produces a condition. It starts from the all-values
        /// default and gets its application type here; the BRANCH and CONTROLLER levels above fill
        /// in the rest.
        /// </summary>
        private List<SuppControllerId> LoadApplicationConditions(XmlNode applicationNode)
        {
            var suppControllers = new List<SuppControllerId>();

            if (applicationNode != null && XmlFileConsts.CheckNode(applicationNode, "APPLICATION") && !applicationNode.HasChildNodes)
            {
                // If there are no more variables, we will set the application variables and add suppController
                int value;
                ValueValidationType equal;
                GetValidationValue(applicationNode.Attributes, "ap", "aplo", "aphi", out value, out equal, TryParseInt);

                var suppControl = DefaultSuppContrId;
                suppControl.ApplicationType = value;
                suppControl.ApplicationTypeValidation = equal;
                suppControllers.Add(suppControl);
            }

            return suppControllers;
        }

        /// <summary>
        /// Success means the importer returned a non-empty GUID. The template name is the module
        /// file name without its extension, and both dates are the same current local time. The
        /// file is read with fullPath set because filePath was already resolved and checked.
        /// </summary>
        private bool ImportOneTemplateCondition(List<SuppControllerId> conditionList, Version version, bool isDefault, int orderId, string filePath)
        {
            var date = DateTime.Now;
            var template
                = new TemplateDto
                {
                    FdDateCreated = date,
                    FdDateModified = date,
                    DtoFdDataVersion = version,
                    Order = orderId,
                    Name = Path.GetFileNameWithoutExtension(filePath),
                    IsDefault = isDefault,
                    IsUnique = true,
                    SuppControllerIds = conditionList
                };
            return _importDto[CoreObjectType.Template].ImportThis(template, ImportUtils.GetFieldData(filePath, true), null, false, _overwriteOnlyByNewer) != Guid.Empty;
        }

        /// <summary>
        /// Attribute precedence is equal, then lower, then higher, and the first one present
        /// decides. With none present, the value is default(T) and validation is AllValues.
        /// Example: brlo="4" gives 4 with LowerThanValue, while br="All" gives 0 with AllValues
        /// even if brlo is also set.
        /// </summary>
        private static void GetValidationValue<T>(XmlAttributeCollection attributes, string equal, string lower, string higher, out T value, out ValueValidationType validationType,
            Func<string, T> parseValue)
        {
            value = default(T);
            validationType = ValueValidationType.AllValues;

            if (XmlFileConsts.AttributeIsOk(attributes[equal]))
            {
                var textValue = attributes[equal].Value;
                SetAttributes(textValue, () => parseValue(textValue), ValueValidationType.EqualValue, out value, out validationType);
            }
            else if (XmlFileConsts.AttributeIsOk(attributes[lower]))
            {
                var textValue = attributes[lower].Value;
                SetAttributes(textValue, () => parseValue(textValue), ValueValidationType.LowerThanValue, out value, out validationType);
            }
            else if (XmlFileConsts.AttributeIsOk(attributes[higher]))
            {
                var textValue = attributes[higher].Value;
                SetAttributes(textValue, () => parseValue(textValue), ValueValidationType.HigherThanValue, out value, out validationType);
            }
        }

        /// <summary>
        /// An empty TempImportDir stands for the working folder. The separator appended to the base
        /// stops a sibling such as /tmp/imp2 from matching a base of /tmp/imp. Both sides are made
        /// absolute, which also resolves .. segments, and they are compared ignoring case.
        /// </summary>
        private static bool IsInsideImportDir(string path)
        {
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(ImportFile.TempImportDir) ? "." : ImportFile.TempImportDir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// When no child produced a condition, one all-values condition stands in, so the parent
        /// level still has entries on which to set its own values.
        /// </summary>
        private static void CheckForAddingDefault(List<SuppControllerId> collection)
        {
            if (collection.Count == 0)
            {
                collection.Add(DefaultSuppContrId);
            }
        }

        /// <summary>
        /// Returns 0 when the text does not parse, because TryParse sets its out value to the
        /// default on failure.
        /// </summary>
        private static byte TryParseByte(string textValue)
        {
            byte value;
            byte.TryParse(textValue, out value);
            return value;
        }

        private static int TryParseInt(string textValue)
        {
            int value;
            int.TryParse(textValue, out value);
            return value;
        }

        /// <summary>
        /// Returns null for text that is not a valid version.
        /// </summary>
        private static Version TryParseVersion(string textValue)
        {
            Version value;
            Version.TryParse(textValue, out value);
            return value;
        }

        /// <summary>
        /// The parser runs only when the text is not All (compared ignoring case), so All never
        /// reaches it. For All, the value is defaultValue and validation is AllValues; otherwise it
        /// is secondCase with the parsed value.
        /// </summary>
        private static void SetAttributes<T>(string textValue, Func<T> parseValue, ValueValidationType secondCase, out T value, out ValueValidationType validationType,
            T defaultValue = default(T))
        {
            value = defaultValue;
            if ("All".Equals(textValue, StringComparison.InvariantCultureIgnoreCase))
            {
                validationType = ValueValidationType.AllValues;
                return;
            }

            validationType = secondCase;
            value = parseValue();
        }
    }
}
