using System.Collections.Generic;

namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// Groups every text stored under one code, across all languages and branches.
    /// </summary>
    public class TextCode    // identifies e.g. text in controller
    {
        private readonly UserTexts texts;

        public TextCode()
        {
            texts = new UserTexts();
        }

        public string Code { get; set; }


        public UserTexts Texts => texts;

        /// <summary>
        /// Only the first text with the same language and branch is considered; if it is marked
        /// DoNotOverwrite it is returned unchanged and the new text is dropped.
        /// </summary>
        public UserText AddText(string text, UserLanguage language, UserTextBranch branch)
        {
            UserText foundText = null;

            foreach (UserText ut in Texts)
            {
                // Language and branch are compared by reference here, so callers must pass the
                // instances held by this container's own lists.
                if (ut.Language.Equals(language) && ut.Branch.Equals(branch))
                {
                    // We found a TextCode with the same parameters
                    if (ut.DoNotOverwrite)
                    {
                        // Text will not be rewritten - return result
                        return ut;
                    }
                    // We reached a TextCode that needs to be overwritten - save its position
                    foundText = ut;
                    break;
                }
            }

            // If we reached an end of the cycle = overwrite existing user text
            if (foundText == null)
            {
                // If it does not exist in Texts list add it there
                foundText = new UserText(language, branch, false);
                Texts.Add(foundText);
            }

            foundText.Text = text;

            return foundText;
        }
    }

    public class TextCodes : List<TextCode>
    {
        public TextCode Find(string code)
        {
            foreach (TextCode tc in this)
            {
                if (tc.Code == code)
                {
                    return tc;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the existing code when present, so a code occurs at most once in the list.
        /// </summary>
        public TextCode Add(string code)
        {
            TextCode tc = Find(code);
            if (tc == null)
            {
                tc = new TextCode();
                tc.Code = code;
                Add(tc);
            }

            return tc;
        }
    }
}
