/*
 * Holds one translation: its text, the language and branch it belongs to, and a flag that keeps
 * TextCode.AddText from replacing it.
 */
namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// User text in given language
    /// </summary>
    public class UserText
    {
        #region Properties
        public UserTextBranch Branch { get; private set; }

        public string Text { get; set; }

        public UserLanguage Language { get; private set; }

        public bool DoNotOverwrite { get; private set; }
        #endregion

        #region Constructors
        public UserText(UserLanguage language, UserTextBranch branch, bool doNotOverwrite)
        {
            Language = language;
            Branch = branch;
            DoNotOverwrite = doNotOverwrite;
        }
        #endregion
    }
}
