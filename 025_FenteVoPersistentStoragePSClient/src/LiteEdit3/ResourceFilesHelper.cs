/*
 * Reads configuration and resource files from persistent storage, where each file is identified by
 * a group name and a key name. It returns the chosen item's metadata and passes its bytes out
 * through a parameter. Every lookup builds a predicate for GetItems and widens the search when
 * nothing matches: from a specific identification to the Default key, from a full controller key
 * to shorter ones, and from a requested language to English and then to any language. Among the
 * remaining candidates the one with the highest data version is kept, and its data is read in a
 * second call. The controller web link file is also parsed as XML into a map from type to address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;
using System.IO;
using System.Xml;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class ResourceFilesHelper : BaseLiteEditHelperClass
    {
        //Using singleton here because nothing is in constructor...
        private static readonly ResourceFilesHelper Instance = new ResourceFilesHelper();

        /// <summary>
        /// Key of a group's fallback item. It is used when no identification is given, when a
        /// specific key is missing and Default retry is enabled, and as the last step of the
        /// controller key ladder.
        /// </summary>
        private const string DefaultKey = "Default";

        protected override CoreObjectType DataType { get { return CoreObjectType.ConfFile; } }

        private ResourceFilesHelper()
        {
        }

        public static ResourceFilesHelper GetInstance()
        {
            return Instance;
        }

        public ConfFileDto GetConfigurationFile(string fileKey, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            // Searches the ConfigFiles group with fileKey unchanged and no Default fallback.
            return GetOneSpecificConfFile("ConfigFiles", fileKey, out data, languageLcid, leClient, false);
        }

        /// <summary>
        /// A null identification searches the Default key directly, so the Default retry is enabled
        /// only when a specific identification was requested.
        /// </summary>
        public ConfFileDto GetModuleFwPicture(int? identification, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            //Takes also default file (static identification = null)
            return GetOneSpecificConfFile("ModuleFwPicture", identification.HasValue ? identification.ToString() : DefaultKey, out data, languageLcid, leClient, identification.HasValue);
        }

        public ConfFileDto GetModulePictureForPosition(int identification, int position, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            // The key joins both numbers with a hyphen, so identification 12 at position 3 becomes
            // 12-3. There is no Default fallback.
            return GetOneSpecificConfFile("ModulePictureForPosition", $"{identification}-{position}", out data, languageLcid, leClient, false);
        }

        public ConfFileDto GetModuleFwDescription(int? identification, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            // As with pictures, a null identification asks for Default directly, and a given
            // identification falls back to Default when its own key is missing.
            return GetOneSpecificConfFile("ModuleFwDescription", identification.HasValue ? identification.ToString() : DefaultKey, out data, languageLcid, leClient, identification.HasValue);
        }

        public ConfFileDto GetEcuContrSpecFile(string fileKey, out byte[] data, LiteEditClient leClient = null)
        {
            Func<ConfFileDto, bool> typeSelector = delegate (ConfFileDto t)
            {
                // Only the file name without directory or extension is compared, so a fileKey of
                // dir/abc.xml matches key abc. No language filter applies.
                return t.GroupConfFiles == "EcuContrSpecFile" && t.KeyName == Path.GetFileNameWithoutExtension(fileKey);
            };
            ConfFileDto ret = GetOneItem(typeSelector, out data, GetPsClientFromLiteEditClient(leClient));
            if (ret != null)
            {
                return ret;
            }
            else
            {
                // If nothing is found in EcuContrSpecFile, the full fileKey, extension included,
                // is looked up in ConfigFiles with no language filter, and that call sets data.
                return GetConfigurationFile(fileKey, out data, null, leClient);
            }
        }

        /// <summary>
        /// ControllerInfo, ControllerIcons and XmlWithWebLinks all go through the same key ladder
        /// in GetOneConfFileKeyControllerInfo, differing only in the group name.
        /// </summary>
        public ConfFileDto GetControllerInfo(byte? controllerType, int? applicationType, int? applicationBranch, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            //Takes also default file (static identification = null)
            return GetOneConfFileKeyControllerInfo("ControllerInfo", out data, controllerType, applicationType, applicationBranch, languageLcid, leClient);
        }

        public ConfFileDto GetControllerImage(byte? controllerType, int? applicationType, int? applicationBranch, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            //Takes also default file (static identification = null)
            return GetOneConfFileKeyControllerInfo("ControllerIcons", out data, controllerType, applicationType, applicationBranch, languageLcid, leClient);
        }

        public ConfFileDto GetControllerWebLink(byte? controllerType, int? applicationType, int? applicationBranch, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            //Takes also default file (static identification = null)
            return GetOneConfFileKeyControllerInfo("XmlWithWebLinks", out data, controllerType, applicationType, applicationBranch, languageLcid, leClient);
        }

        public Dictionary<int, string> GetControllerWebLinkList(byte? controllerType, int? applicationType, int? applicationBranch, int? languageLcid = null, LiteEditClient leClient = null)
        {
            byte[] data;
            // A missing file or missing bytes gives null rather than an empty dictionary.
            if (GetControllerWebLink(controllerType, applicationType, applicationBranch, out data, languageLcid, leClient) == null || data == null)
            {
                return null;
            }

            Dictionary<int, string> retDict = new Dictionary<int, string>();
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // stored XML.
            doc.XmlResolver = null;
            using (var memoryStream = new MemoryStream(data))
            {
                doc.Load(memoryStream);
            }

            //Find xml element WebLinks which should be a parent of our WebLink list
            XmlNodeList weblinksCollection = doc.GetElementsByTagName("WebLinks");
            // Only the first WebLinks element in document order is read; a document without one
            // gives null.
            if (weblinksCollection.Count == 0)
            {
                return null;
            }
            XmlNode weblinks = weblinksCollection.Item(0);
            if (weblinks == null)
            {
                return null;
            }

            //Loop through any WebLink element and look for type and address attributes
            foreach (XmlNode weblink in weblinks.ChildNodes)
            {
                int key;
                // A child counts only if it is an element named WebLink, has both a type and an
                // address attribute, and its type parses as an integer. For a repeated type the
                // first address wins, so two WebLink elements with type 1 keep the earlier
                // address.
                if (weblink.NodeType == XmlNodeType.Element &&
                    weblink.Name == "WebLink" &&
                    weblink.Attributes["type"] != null &&
                    weblink.Attributes["address"] != null &&
                    int.TryParse(weblink.Attributes["type"].Value, out key) &&
                    !retDict.ContainsKey(key))
                {
                    retDict.Add(key, weblink.Attributes["address"].Value);
                }
            }

            // Can be empty when WebLinks has no qualifying children.
            return retDict;
        }

        public Uri GetControllerLinkWebSite(byte? controllerType, int? applicationType, int? applicationBranch, int? languageLcid = null, LiteEditClient leClient = null)
        {
            Dictionary<int, string> dict = GetControllerWebLinkList(controllerType, applicationType, applicationBranch, languageLcid, leClient);
            string controllerLink;
            // Only the address stored under type 1 is used here. A missing map, a missing key or
            // an empty address gives null.
            if (dict == null || !dict.ContainsKey(1) || string.IsNullOrEmpty((controllerLink = dict[1])))
            {
                return null;
            }
            else
            {
                // A relative or malformed address makes the Uri constructor throw
                // UriFormatException, which is not caught here.
                return new Uri(controllerLink, UriKind.Absolute);
            }
        }

        public ConfFileDto GetHowToResources(string resourceKey, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null)
        {
            Func<ConfFileDto, bool> typeSelector = delegate (ConfFileDto t)
            {
                if (t.GroupConfFiles == "HowToResources" && t.KeyName == resourceKey)
                {
                    if (languageLcid != null)
                    {
                        return t.FdLanguageLcid == languageLcid.GetValueOrDefault() &
                            languageLcid != null;
                    }
                    else
                    {
                        return true;
                    }
                }

                return false;
            };
            List<ConfFileDto> resourceFiles = GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
            // Same language fallback as the other single-item lookups: the requested LCID, then
            // English, then any language, each time taking the highest data version.
            if ((resourceFiles == null || resourceFiles.Count == 0) && languageLcid != null)
            {
                return GetHowToResources(resourceKey, out data, (languageLcid == LeConsts.LcidEnglish) ? null : (int?)LeConsts.LcidEnglish, leClient);
            }
            else
            {
                return GetMaxVersionConfFileWithData(resourceFiles, out data, leClient);
            }
        }

        public byte[] GetResoureData(ConfFileDto item, LiteEditClient leClient = null)
        {
            return GetResoureData(item.Id, leClient);
        }

        public byte[] GetResoureData(Guid itemId, LiteEditClient leClient = null)
        {
            // Reads one item's stored bytes by Id. The version pickers call this only after
            // choosing their item.
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddResource(ConfFileDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteResource(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateResource(ConfFileDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// This method tries to search controllerInfo or controllerImage item. It looks for specific
        /// item according to look for first version controllerType-applicationType-applicationBranch
        /// Then tries controllerType-applicationType. Then controllerType. At the end we return less specific value
        /// as Default
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="data"></param>
        /// <param name="controllerType"></param>
        /// <param name="applicationType"></param>
        /// <param name="applicationBranch"></param>
        /// <param name="languageLcid"></param>
        /// <param name="leClient"></param>
        /// <returns></returns>
        private ConfFileDto GetOneConfFileKeyControllerInfo(string groupName, out byte[] data, byte? controllerType = null, int? applicationType = null, int? applicationBranch = null, int? languageLcid = null, LiteEditClient leClient = null)
        {
            List<ConfFileDto> confFiles;
            // Null tells GetControllerKey to work out the starting detail level from which
            // arguments are set.
            int? i = null;

            //To cover maximal detail, if not found, proceed with less-detail...
            do
            {
                // With controllerType 5, applicationType 2 and applicationBranch 7, the keys tried
                // are 5-2-7, 5-2, 5 and Default, with i stepping 3, 2, 1, 0. The loop ends after
                // Default, when i reaches -1, or at the first non-empty result.
                string keyName = GetControllerKey(ref i, controllerType, applicationType, applicationBranch);
                Func<ConfFileDto, bool> typeSelector = delegate (ConfFileDto t)
                {
                    if (t.GroupConfFiles == groupName && t.KeyName == keyName)
                    {
                        if (languageLcid != null)
                        {
                            return t.FdLanguageLcid == languageLcid.GetValueOrDefault() &
                                languageLcid != null;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return false;
                };
                // Decremented before the query so that the while test already sees the next, less
                // detailed level.
                i--;
                confFiles = GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
            } while (i >= 0 && (confFiles == null || confFiles.Count == 0));
            // If even Default gave nothing and a language was set, the whole ladder is repeated in
            // English and then without a language filter.
            if ((confFiles == null || confFiles.Count == 0) && languageLcid != null)
            {
                return GetOneConfFileKeyControllerInfo(groupName, out data, controllerType, applicationType, applicationBranch, (languageLcid == LeConsts.LcidEnglish) ? null : (int?)LeConsts.LcidEnglish, leClient);
            }
            else
            {
                return GetMaxVersionConfFileWithData(confFiles, out data, leClient);
            }
        }

        /// <summary>
        /// This method tries to search identification specific item/configuration file or default one in PS
        /// It can also work with languageLcid - if specific not found, tries default/english ones
        /// It has no searching inside PS for more detailed/less detailed alternative
        /// </summary>
        /// <param name="confFileGroup">Conf file group to search in</param>
        /// <param name="keyName">Item identification</param>
        /// <param name="data">File</param>
        /// <param name="languageLcid">LCID</param>
        /// <param name="leClient">instance of LiteEditClient</param>
        /// <param name="tryAlsoDefault">Should also identification default be searched for?</param>
        /// <returns>FileConfigurationItem info</returns>
        private ConfFileDto GetOneSpecificConfFile(string confFileGroup, string keyName, out byte[] data, int? languageLcid = null, LiteEditClient leClient = null, bool tryAlsoDefault = false)
        {
            Func<ConfFileDto, bool> typeSelector = delegate (ConfFileDto t)
            {
                // First pass looks for the exact key, optionally restricted to one language.
                if (t.GroupConfFiles == confFileGroup && t.KeyName == keyName)
                {
                    if (languageLcid != null)
                    {
                        return t.FdLanguageLcid == languageLcid.GetValueOrDefault() &
                            languageLcid != null;
                    }
                    else
                    {
                        return true;
                    }
                }
                return false;
            };
            List<ConfFileDto> confFiles = GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
            if ((confFiles == null || confFiles.Count == 0) && tryAlsoDefault)
            {
                // The second pass runs only when requested and looks for the group's Default item
                // in the same language filter.
                typeSelector = delegate (ConfFileDto t)
                {
                    if (t.GroupConfFiles == confFileGroup && t.KeyName == DefaultKey)
                    {
                        if (languageLcid != null)
                        {
                            return t.FdLanguageLcid == languageLcid.GetValueOrDefault() &
                                languageLcid != null;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    return false;
                };
                confFiles = GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
            }
            if ((confFiles == null || confFiles.Count == 0) && languageLcid != null)
            {
                // tryAlsoDefault is passed on, so the Default key is also tried in the fallback
                // language.
                return GetOneSpecificConfFile(confFileGroup, keyName, out data, (languageLcid == LeConsts.LcidEnglish) ? null : (int?)LeConsts.LcidEnglish, leClient, tryAlsoDefault);
            }
            else
            {
                return GetMaxVersionConfFileWithData(confFiles, out data, leClient);
            }
        }

        private ConfFileDto GetMaxVersionConfFileWithData(List<ConfFileDto> confFiles, out byte[] data, LiteEditClient leClient = null)
        {
            // Null or empty input gives a null item with null data.
            if (confFiles == null || confFiles.Count == 0)
            {
                data = null;
                return null;
            }
            ConfFileDto foundItem = confFiles.First();
            foreach (var item in confFiles)
            {
                // A candidate without a data version yields to the next item. Otherwise only a
                // greater version replaces it, so ties keep the earliest.
                if ((foundItem.DtoFdDataVersion == null) || (foundItem.DtoFdDataVersion < item.DtoFdDataVersion))
                {
                    foundItem = item;
                }
            }
            // Bytes are read only for the chosen item.
            data = GetResoureData(foundItem, leClient);
            return foundItem;
        }

        private string GetControllerKey(ref int? usedParameters, byte? controllerType = null, int? applicationType = null, int? applicationBranch = null)
        {
            // A null or above-3 level is recomputed as the number of leading set arguments. A
            // branch counts only if applicationType is also set, and applicationType only if
            // controllerType is set. So controllerType 5 with no applicationType and branch 7
            // gives level 1 and key 5, while no controllerType gives level 0 and Default.
            if ((usedParameters == null) || usedParameters > 3)
            {
                usedParameters = (applicationBranch != null) ? 3 : null as int?;
                usedParameters = (applicationType != null) ? usedParameters ?? 2 : null as int?;
                usedParameters = (controllerType != null) ? usedParameters ?? 1 : 0;
            }
            switch (usedParameters)
            {
                // Levels 3, 2 and 1 join the used values with hyphens. Any other level, including
                // 0, falls to the Default key.
                case 3: return string.Format("{0}-{1}-{2}", controllerType, applicationType, applicationBranch);
                case 2: return string.Format("{0}-{1}", controllerType, applicationType);
                case 1: return string.Format("{0}", controllerType);
                default: return DefaultKey;
            }
        }
    }
}
