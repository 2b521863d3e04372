/*
 * Picks the help record for a controller type, application type and branch. It prefers the
 * requested language, falls back to English and then to any language, and chooses the highest data
 * version among the matches. It also builds a file path for a help record kept outside persistent
 * storage. Add, delete and update go to the base-class methods without any byte payload.
 */
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class HelpFilesHelper : BaseLiteEditHelperClass
    {
        protected override CoreObjectType DataType => CoreObjectType.Help;
        private static readonly HelpFilesHelper Instance = new HelpFilesHelper();

        private HelpFilesHelper()
        {
        }

        public static HelpFilesHelper GetInstance()
        {
            return Instance;
        }

        public HelpDto GetControllerHelp(byte controllerType, int applicationType, int applicationBranch,
                                         int? languageLcid = null, LiteEditClient leClient = null)
        {
            // A record matches when one of its SuppControllerIds has all three ids equal. When
            // languageLcid is given, FdLanguageLcid must equal it as well; otherwise any language
            // passes.
            bool Match(HelpDto t)
            {
                if (t.SuppControllerIds != null)
                {
                    if (t.SuppControllerIds.Find(ci => (ci.ControllerType == controllerType)
                                                       && (ci.ApplicationType == applicationType)
                                                       && (ci.ApplicationBranch == applicationBranch)) != null)
                    {
                        return (languageLcid != null) ?
                            (t.FdLanguageLcid == languageLcid) :
                            true;
                    }
                }

                return false;
            }

            List<HelpDto> candidates = GetItems<HelpDto>(Match,
                                                GetPsClientFromLiteEditClient(leClient));

            if ((candidates == null) || (candidates.Count == 0))
            {
                // The fallback chain runs at most three queries. For example, 1031 finds nothing,
                // so the call retries with 1033; if that also finds nothing, it retries with null
                // (any language); a null query with no match returns null.
                if (languageLcid != null)
                {
                    return GetControllerHelp(controllerType, applicationType, applicationBranch,
                                             (languageLcid == LeConsts.LcidEnglish) ?
                                                 (int?)null :
                                                 LeConsts.LcidEnglish,
                                             leClient);
                }
                else
                {
                    return null;
                }
            }

            // Keeps the current pick unless it has no DtoFdDataVersion or a later candidate's
            // version is strictly higher, so among equal non-null versions the earliest in list
            // order wins.
            HelpDto newest = candidates.First();

            foreach (HelpDto candidate in candidates)
            {
                if ((newest.DtoFdDataVersion == null) ||
                    (newest.DtoFdDataVersion < candidate.DtoFdDataVersion))
                {
                    newest = candidate;
                }
            }

            return newest;
        }

        public string GetFilePathForHelp(HelpDto help)
        {
            // Passes "Help" and Default.htm to the base GetFilePathOutsidePs, which builds the
            // actual path.
            return GetFilePathOutsidePs(@"Help", LeConsts.DefaultHtmlHelpFileName, help);
        }

        public bool AddHelp(HelpDto item,
                    LiteEditClient leClient = null)
        {
            // Help records use the AddItem overload that takes no byte payload.
            return AddItem(item,
                           GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteHelp(Guid itemId,
                        LiteEditClient leClient = null)
        {
            return DeleteItem(itemId,
                       GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateHelp(HelpDto item,
                        LiteEditClient leClient = null)
        {
            return UpdateItem(item,
                              GetPsClientFromLiteEditClient(leClient));
        }
    }
}
