/*
 * Builds the controller family list from an XML configuration kept in persistent storage, then
 * sorts controller-related DTOs into per-family trees for display. PrepareControllerFamilies
 * fetches the newest matching configuration file and parses each ControllerFamily element, loading
 * the family's image from storage. If nothing usable loads, it falls back to a single catch-all
 * family. The three visual-tree methods walk ControllerFamilies and give each family the items
 * that match its controller type, branch and applications, or every item for the catch-all family.
 * The list lives on one shared singleton, so PrepareControllerFamilies must run before the tree
 * methods can return anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class ControllerFamilyCreator
    {
        /// <summary>
        /// Branch -1, type 255 and an empty application list together form the catch-all spec.
        /// Families loaded from XML always carry at least one application, so only the fallback
        /// family can match it.
        /// </summary>
        private const int DefaultAppBranch = -1;
        private const byte DefaultControllerType = 255;

        private static readonly ControllerFamilyCreator Instance = new ControllerFamilyCreator();


        /// <summary>
        /// Shared by every caller of the singleton and replaced or cleared by
        /// PrepareControllerFamilies, so the tree methods see whatever the last preparation left.
        /// </summary>
        public List<ControllerFamily> ControllerFamilies { get; private set; }


        private ControllerFamilyCreator()
        {
            ControllerFamilies = new List<ControllerFamily>();
        }

        public static ControllerFamilyCreator GetInstance()
        {
            return Instance;
        }


        /// <summary>
        /// An item matches a family when any one of its SuppControllerIds has the family's
        /// controller type and branch and an application in the family's list, so one item can
        /// appear under several families. A family with no match gets no entry, and null or empty
        /// input yields an empty map.
        /// </summary>
        internal Dictionary<ControllerFamily, List<T>> GetSuppControllersVisualTree<T>(List<T> items) where T : SuppControllerIdsDto
        {
            var res = new Dictionary<ControllerFamily, List<T>>();
            if (items == null || items.Count == 0)
            {
                return res;
            }

            foreach (var family in ControllerFamilies)
            {
                if (FamilyTakeAllItems(family))
                {
                    // The catch-all family receives the caller's list instance itself, not a
                    // filtered copy.
                    res.Add(family, items);
                }
                else
                {
                    var itemsOfFamily = items.FindAll(t =>
                    {
                        return t.SuppControllerIds.Exists(i => 
                        {
                            return i.ControllerType == family.Specs.ControllerType && 
                            i.ApplicationBranch == family.Specs.ApplicationBranch && 
                            family.Specs.Applications.Contains(i.ApplicationType);
                        });
                    });
                    if (itemsOfFamily.Count > 0)
                    {
                        res.Add(family, itemsOfFamily);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Uses the same matching as for supported controllers, then groups each family's manuals
        /// by Section into a map sorted by section, with each list ordered by Name. Example: A in
        /// "S2", B and C in "S1" give S1: [B, C], S2: [A].
        /// </summary>
        internal Dictionary<ControllerFamily, SortedDictionary<string, List<ManualDto>>> GetSuppManualsVisualTree(List<ManualDto> items)
        {
            var res = new Dictionary<ControllerFamily, SortedDictionary<string, List<ManualDto>>>();
            if (items == null || items.Count == 0)
            {
                return res;
            }

            foreach (var family in ControllerFamilies)
            {
                List<ManualDto> itemsOfFamily;
                if (FamilyTakeAllItems(family))
                {
                    itemsOfFamily = items;
                }
                else
                {
                    itemsOfFamily = items.FindAll(t =>
                    {
                        return t.SuppControllerIds.Exists(i =>
                        {
                            return i.ControllerType == family.Specs.ControllerType &&
                            i.ApplicationBranch == family.Specs.ApplicationBranch &&
                            family.Specs.Applications.Contains(i.ApplicationType);
                        });
                    });
                }

                var groups = itemsOfFamily.GroupBy(t => t.Section).ToList();
                // This is false only when the family has no manuals, which keeps such families out
                // of the result.
                if (groups.Any())
                {
                    SortedDictionary<string, List<ManualDto>> d = new SortedDictionary<string, List<ManualDto>>();
                    foreach (var grp in groups)
                    {
                        d.Add(grp.Key, grp.OrderBy(m => m.Name).ToList());
                    }
                    res.Add(family, d);
                }
            }
            return res;
        }

        /// <summary>
        /// Each item carries a single controller id and is matched directly. Matches are grouped by
        /// their type, application and branch into ControllerItem entries whose Items run from the
        /// highest ApplicationVersion down. Entries are sorted by Name, which comes from getKeyName
        /// when it is supplied and otherwise from the joined numbers.
        /// </summary>
        internal Dictionary<ControllerFamily, List<ControllerItem<T>>> GetControllersVisualTree<T>(List<T> items,
            Func<byte, int, int, string> getKeyName = null
            ) where T : ControllerIdDto
        {
            Dictionary<ControllerFamily, List<ControllerItem<T>>> res =
                new Dictionary<ControllerFamily, List<ControllerItem<T>>>();
            if (items == null || items.Count == 0)
            {
                return res;
            }

            foreach (var family in ControllerFamilies)
            {
                List<T> itemsOfFamily;
                if (FamilyTakeAllItems(family))
                {
                    itemsOfFamily = items;
                }
                else
                {
                    itemsOfFamily = items.FindAll(t =>
                    t.ControllerType == family.Specs.ControllerType &&
                   t.ApplicationBranch == family.Specs.ApplicationBranch &&
                   family.Specs.Applications.Contains(t.ApplicationType));
                }

                if (itemsOfFamily.Count > 0)
                {
                    // Grouping relies on the struct's default value equality over all three key
                    // fields.
                    var grouped = itemsOfFamily.GroupBy(t => new ControllerItemKey(t.ControllerType, t.ApplicationType, t.ApplicationBranch))
                        .ToList();
                    if (grouped.Any())
                    {
                        var controllerItems = new List<ControllerItem<T>>();

                        foreach (var g in grouped)
                        {
                            string itemName = null;
                            if (getKeyName != null)
                            {
                                itemName = getKeyName(g.Key.ControllerType, g.Key.ApplicationType, g.Key.ApplicationBranch);
                            }
                            // Example: items for key (5, 12, 0) with versions 1.0 and 2.1 and no
                            // getKeyName become one entry named "5-12-0" holding [2.1, 1.0].
                            controllerItems.Add(new ControllerItem<T>(g.Key.ControllerType, g.Key.ApplicationType, g.Key.ApplicationBranch,
                                g.OrderByDescending(x => x.ApplicationVersion).ToList(), itemName));
                        }

                        // Default names sort as strings, so "10-1-0" comes before "2-1-0".
                        res.Add(family, controllerItems.OrderBy(k => k.Name).ToList());
                    }

                }
            }
            return res;
        }

        /// <summary>
        /// Only the spec built by the fallback in PrepareControllerFamilies satisfies all three
        /// conditions.
        /// </summary>
        private bool FamilyTakeAllItems(ControllerFamily family)
        {
            return family.Specs.ApplicationBranch == DefaultAppBranch && family.Specs.ControllerType == DefaultControllerType &&
                family.Specs.Applications.Count == 0;
        }

        /// <summary>
        /// Any exception while loading, including malformed XML, discards everything loaded so far.
        /// A null psClient or a missing configuration leaves the list as it was, so an earlier
        /// successful load survives. The default family is added only if the list ends up empty.
        /// </summary>
        internal void PrepareControllerFamilies(PsClient psClient)
        {
            try
            {
                if (psClient != null)
                {
                    if (LoadConfigurationFromPs(psClient, out var xmlDoc))
                    {
                        LoadFromXml(xmlDoc, psClient);
                    }
                }
            }
            catch
            {
                ControllerFamilies = new List<ControllerFamily>();
            }

            // if no family configuration loaded, use default family
            if (ControllerFamilies.Count == 0)
            {
                var specs = new ControllerFamilySpecs(DefaultControllerType, DefaultAppBranch, new List<int>());
                var family = new ControllerFamily(LiteEditClient.DefaultControllerFamilyName, null, specs);
                ControllerFamilies.Add(family);
            }
        }

        /// <summary>
        /// Clearing first makes a loaded configuration replace earlier families. Invalid family
        /// nodes are skipped one by one, so a document with no valid family leaves the list empty
        /// and triggers the default.
        /// </summary>
        private void LoadFromXml(System.Xml.XmlDocument xmlDoc, PsClient psClient)
        {
            ControllerFamilies.Clear();

            // Takes the first ControllerFamilies element anywhere in the document. The XmlNodeList
            // indexer gives null when there is none, and the next check covers that.
            var contFamilies = xmlDoc.GetElementsByTagName("ControllerFamilies")[0];
            if (contFamilies != null && contFamilies.HasChildNodes)
            {
                foreach (System.Xml.XmlNode fNode in contFamilies.ChildNodes)
                {
                    if(ProcessControllerFamily(fNode, psClient, out var family))
                    {
                        ControllerFamilies.Add(family);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false with a null family unless all of these are present: Name, ImageDataName, a
        /// ControllerType that parses as a byte (0–255), an integer ApplicationBranch, an image
        /// that loads, and at least one Application child with an int Name. Example:
        /// ControllerType="5", ApplicationBranch="0" and children Name="12" and Name="x" give specs
        /// (5, 0, [12]).
        /// </summary>
        private bool ProcessControllerFamily(System.Xml.XmlNode node, PsClient psClient, out ControllerFamily controllerFamily)
        {
            controllerFamily = null;

            if (node != null && node.NodeType == System.Xml.XmlNodeType.Element && node.Name == "ControllerFamily")
            {
                List<int> apps = new List<int>();
                if (node.Attributes["Name"] == null ||
                    node.Attributes["ImageDataName"] == null ||
                    node.Attributes["ControllerType"] == null ||
                    !Byte.TryParse(node.Attributes["ControllerType"].Value, out var cType) ||
                    node.Attributes["ApplicationBranch"] == null ||
                    !int.TryParse(node.Attributes["ApplicationBranch"].Value, out var aBranch) ||
                    !node.HasChildNodes)
                {
                    return false;
                }

                var familyName = node.Attributes["Name"].Value;
                // A family whose image can't be fetched is rejected, so every loaded family has
                // image data.
                if (!LoadImageFromPS(node.Attributes["ImageDataName"].Value, psClient, out var imgData))
                {
                    return false;
                }

                if (node.HasChildNodes)
                {
                    foreach (System.Xml.XmlNode appNode in node.ChildNodes)
                    {
                        if (appNode != null && appNode.NodeType == System.Xml.XmlNodeType.Element && appNode.Name == "Application" &&
                            appNode.Attributes["Name"] != null && int.TryParse(appNode.Attributes["Name"].Value, out var app))
                        {
                            apps.Add(app);
                        }
                    }
                }
                if (apps.Count == 0)
                {
                    return false;
                }
                var specs = new ControllerFamilySpecs(cType, aBranch, apps);
                controllerFamily = new ControllerFamily(familyName, imgData, specs);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Finds the newest matching image record, then fetches its bytes by Guid; the result is
        /// whatever GetFieldDataByGuid reports.
        /// </summary>
        private bool LoadImageFromPS(string name, PsClient psClient, out byte[] data)
        {
            data = null;
            if (name == null)
            {
                return false;
            }
            var item = GetNewestImage(name, psClient);
            if (item == null)
            {
                return false;
            }

            return psClient.GetFieldDataByGuid(CoreObjectType.Image, out data, item.Id);
        }


        /// <summary>
        /// Only default LiteEdit images with exactly this name are considered, and the latest
        /// FdDateCreated wins. On equal dates the earlier one in the list stays.
        /// </summary>
        private ImageDto GetNewestImage(string name, PsClient psClient)
        {
            if (psClient == null)
            {
                return null;
            }
            Func<ImageDto, bool> filter = t => t.IsDefault && t.ImageType == ImageUseTypes.LiteEdit &&
                t.Name == name;
            var imgs = psClient.Select(CoreObjectType.Image, filter);
            if (imgs == null || imgs.Count == 0)
            {
                return null;
            }
            // get the newest
            var typedImgs = imgs.Cast<ImageDto>().ToList();
            ImageDto newestImg = null;
            foreach (var ti in typedImgs)
            {
                if (newestImg == null || DateTime.Compare(newestImg.FdDateCreated, ti.FdDateCreated) < 0)
                {
                    newestImg = ti;
                }
            }
            return newestImg;
        }



        /// <summary>
        /// xmlDoc is never null, only empty on failure. Parse errors from Load reach the catch in
        /// PrepareControllerFamilies.
        /// </summary>
        private bool LoadConfigurationFromPs(PsClient psClient, out System.Xml.XmlDocument xmlDoc)
        {
            xmlDoc = new System.Xml.XmlDocument();
            var item = GetNewestConfiguration(psClient);
            if (item == null)
            {
                return false;
            }
            if (psClient.GetFieldDataByGuid(CoreObjectType.ConfFile, out var data, item.Id) && data != null)
            {
                using (Stream s = new MemoryStream(data))
                {
                    xmlDoc.Load(s);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when psClient is null or no default "LEControllerFamilies" file in the
        /// "ConfigFiles" group exists.
        /// </summary>
        private ConfFileDto GetNewestConfiguration(PsClient psClient)
        {
            if (psClient == null)
            {
                return null;
            }
            Func<ConfFileDto, bool> filter = t => t.IsDefault && t.GroupConfFiles == "ConfigFiles" &&
                t.KeyName == "LEControllerFamilies";
            var psItems = psClient.Select(CoreObjectType.ConfFile, filter);
            if (psItems == null || psItems.Count == 0)
            {
                return null;
            }
            // get the newest
            var typedItems = psItems.Cast<ConfFileDto>().ToList();
            ConfFileDto newestItem = null;
            foreach (var ti in typedItems)
            {
                // A candidate replaces the current pick when either its data version is higher or
                // its modification time is later. So when the two disagree, list order decides: A
                // (version 2, modified earlier) followed by B (version 1, modified later) ends
                // with B.
                if (newestItem == null || newestItem.DtoFdDataVersion < ti.DtoFdDataVersion || 
                    DateTime.Compare(newestItem.FdDateModified, ti.FdDateModified) < 0)
                {
                    newestItem = ti;
                }
            }
            return newestItem;
        }
    }
}
