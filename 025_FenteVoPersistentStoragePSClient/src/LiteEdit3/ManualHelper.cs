/*
 * Looks up manuals held in persistent storage and manages them through the inherited item calls,
 * using one shared instance. Each query builds a predicate over ManualDto and passes it to
 * GetItems, together with the storage client derived from the optional LiteEditClient. The
 * application guide and reference guide lookups return a single manual. When nothing matches they
 * retry in a fallback language, then keep the match with the highest data version and resolve a
 * file path for it. Adding, updating and deleting go straight to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class ManualHelper : BaseLiteEditHelperClass
    {
        //Using singleton here because nothing is in constructor...
        private static readonly ManualHelper Instance = new ManualHelper();

        protected override CoreObjectType DataType { get { return CoreObjectType.Manual; } }

        private ManualHelper()
        {
        }

        public static ManualHelper GetInstance()
        {
            return Instance;
        }

        public List<ManualDto> GetManuals(int? languageLcid = null, LiteEditClient leClient = null)
        {
            Func<ManualDto, bool> typeSelector = delegate (ManualDto t)
            {
                // A manual qualifies when it is not of type Other and either of two things holds:
                // one of its supported controllers has a type listed in
                // LiteEditClient.SupportedControllers, or its application type equals
                // LiteEditClient.AppType. A null SuppControllerIds list leaves only the
                // application-type test.
                if ((t.SuppControllerIds?.Find(ci => LiteEditClient.SupportedControllers.Any(x => x == ci.ControllerType)) != null || t.ApplicationType == LiteEditClient.AppType) && t.ManualType != ManualTypes.Other)
                {
                    // With a language given, only manuals in exactly that LCID pass. With no
                    // language, every language passes.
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
            return GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
        }

        public List<ManualDto> GetManualsByType(ManualTypes manualType, int? languageLcid = null, LiteEditClient leClient = null)
        {
            Func<ManualDto, bool> typeSelector = delegate (ManualDto t)
            {
                // Same qualification as in GetManuals, except that the manual type must equal
                // manualType rather than merely not being Other.
                if ((t.SuppControllerIds?.Find(ci => LiteEditClient.SupportedControllers.Any(x => x == ci.ControllerType)) != null || t.ApplicationType == LiteEditClient.AppType) && t.ManualType == manualType)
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
            return GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
        }

        public ManualDto GetAppGuide(out string filePath, int? languageLcid = null, LiteEditClient leClient = null)
        {
            var appGuides = GetManualsByType(ManualTypes.AppGuide, languageLcid, leClient);
            // An empty result with a language set triggers a retry. A non-English LCID retries in
            // English, and English retries with no language filter, so a German request can go
            // German, then English, then any language. With no language set the recursion stops,
            // and an empty list yields null.
            if ((appGuides == null || appGuides.Count == 0) && languageLcid != null)
            {
                return GetAppGuide(out filePath, (languageLcid == LeConsts.LcidEnglish) ? null : (int?)LeConsts.LcidEnglish, leClient);
            }
            else
            {
                return GetMaxVersionManualWithData(appGuides, out filePath, leClient);
            }
        }

        private ManualDto GetMaxVersionManualWithData(List<ManualDto> manuals, out string filePath, LiteEditClient leClient = null)
        {
            // Null or empty input gives a null manual and a null file path.
            if (manuals == null || manuals.Count == 0)
            {
                filePath = null;
                return null;
            }
            ManualDto foundItem = manuals.First();
            foreach (var item in manuals)
            {
                // A candidate without a data version is replaced by the next item examined.
                // Otherwise an item takes over only when its version is greater, so the first of
                // several equal highest versions is kept.
                if (foundItem.DtoFdDataVersion == null || (foundItem.DtoFdDataVersion < item.DtoFdDataVersion))
                {
                    foundItem = item;
                }
            }
            filePath = GetFilePathForManual(foundItem);
            return foundItem;
        }

        public ManualDto GetReferenceGuide(byte controllerType, int applicationType, int applicationBranch, out string filePath, int? languageLcid = null, LiteEditClient leClient = null)
        {
            Func<ManualDto, bool> typeSelector = delegate (ManualDto t)
            {
                // Unlike GetManuals, a reference guide must list a supported controller that
                // matches all three of controllerType, applicationType and applicationBranch. A
                // null controller list excludes it.
                if ((t.SuppControllerIds != null)
                    && t.SuppControllerIds.Find(ci => ci.ControllerType == controllerType && ci.ApplicationType == applicationType && ci.ApplicationBranch == applicationBranch) != null
                    && t.ManualType == ManualTypes.RefGuide)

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
            List<ManualDto> refGuides = GetItems(typeSelector, GetPsClientFromLiteEditClient(leClient));
            // Same language fallback as GetAppGuide: the requested LCID, then English, then any
            // language.
            if ((refGuides == null || refGuides.Count == 0) && languageLcid != null)
            {
                return GetReferenceGuide(controllerType, applicationType, applicationBranch, out filePath, (languageLcid == LeConsts.LcidEnglish) ? null : (int?)LeConsts.LcidEnglish, leClient);
            }
            else
            {
                return GetMaxVersionManualWithData(refGuides, out filePath, leClient);
            }
        }

        public string GetFilePathForManual(ManualDto manual)
        {
            return BaseHelperClass.GetFilePathOutsidePs("Manuals", null, manual);
        }

        public Dictionary<ControllerFamily, SortedDictionary<string, List<ManualDto>>> GetManualsVisualTree(List<ManualDto> manuals)
        {
            // Grouping into controller families and sorted keys is done by
            // ControllerFamilyCreator; this method only forwards the list.
            return ControllerFamilyCreator.GetInstance().GetSuppManualsVisualTree(manuals);
        }

        public bool AddManual(ManualDto item, LiteEditClient leClient = null)
        {
            return AddItem(item, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteManual(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateManual(ManualDto item, LiteEditClient leClient = null)
        {
            return UpdateItem(item, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
