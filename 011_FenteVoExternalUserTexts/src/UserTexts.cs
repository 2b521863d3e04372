/*
 * Holds a whole text set: shared codes, branches and languages. It loads and saves the set as an
 * XML file, merges another file into it, and looks up a text by code for the selected language and
 * branch. Every UserText can be reached through its TextCode, and lookup, saving and merging all
 * read through Codes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace FenteVo.ExternalUserTexts
{
    public class UserTexts : List<UserText>
    {
    }

    /// <summary>
    /// Container for user texts stored in Xml
    /// </summary>
    public class UserTextsXml
    {
        /// <summary>
        /// Codes, languages and branches of the other set are mapped onto this set's own instances
        /// by code, by region or culture, and by branch number. TextCode.AddText then overwrites
        /// the matching text unless it is marked DoNotOverwrite. New entries go into the code only,
        /// not into the language's Texts list, and they get false for DoNotOverwrite.
        /// </summary>
        private void Merge(UserTextsXml userTextsToMerge)
        {
            foreach (TextCode tc in userTextsToMerge.Codes)
            {
                TextCode ownTc = Codes.Add(tc.Code);
                foreach (UserText ut in tc.Texts)
                {
                    UserLanguage userLanguage = Languages.Add(ut.Language.Region, ut.Language.Culture);
                    UserTextBranch userTextBranch = Branches.Add(ut.Branch.BranchNumber);
                    ownTc.AddText(ut.Text, userLanguage, userTextBranch);
                }
            }
        }

        private string UndefinedCode(string code)
        {
            return $@"???? ""{code}"" ????";
        }

        #region Properties
        public UserTextBranches Branches { get; }

        public TextCodes Codes { get; }

        public UserLanguages Languages { get; }

        /// <summary>
        /// The default of -1 is the undefined branch, so lookups then match only texts without a
        /// branch.
        /// </summary>
        public int SelectedBranch { get; set; } = -1;

        public RegionInfo SelectedRegion
        {
            get => Languages.SelectedLanguage.Region;
            // The setter passes null for culture, so it throws when the value is null or when the
            // languages are culture-based. Reading the property needs a selected language.
            set => Languages.SelectLanguage(value, null);
        }

        public CultureInfo SelectedCulture
        {
            get => Languages.SelectedLanguage.Culture;
            set => Languages.SelectLanguage(null, value);
        }
        #endregion


        public UserTextsXml()
        {
            Codes = new TextCodes();
            Branches = new UserTextBranches();
            Languages = new UserLanguages(Codes, Branches);
        }

        public void LoadFromXml(string fileName)
        {
            // Only languages are cleared, and a missing file leaves the set without any languages.
            Languages.Clear();
            if (!File.Exists(fileName))
                return;
            var document = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched.
            document.XmlResolver = null;
            document.Load(fileName);
            XmlNode userTexts = document.DocumentElement;

            Languages.LoadFromXml(userTexts);
        }

        public void SaveToXml(string fileName)
        {
            var writer = new XmlTextWriter(fileName, Encoding.UTF8) {
                Formatting = Formatting.Indented
            };
            writer.WriteStartDocument();
            Languages.SaveToXml(writer);
            writer.WriteEndDocument();
            writer.Close();
        }

        public void Merge(string fileName)
        {
            if (File.Exists(fileName))    // File exists
            {
                // Loading into a separate instance keeps the other file's codes apart until Merge
                // maps them in.
                var userTexts = new UserTextsXml();

                userTexts.LoadFromXml(fileName);

                Merge(userTexts);
            }
        }

        private string GetText(string code, out bool translated, int branch)
        {
            TextCode tc = Codes.Find(code);
            if (tc == null)
            {
                translated = false;
                return UndefinedCode(code);
            }

            UserText pickedText = null;

            // An entry for the exact branch wins and ends the search, while an undefined-branch
            // entry is kept as the fallback. With branch 3, the entries (-1, A) and (3, B) give B;
            // with branch 5 they give A.
            foreach (UserText ut in tc.Texts)
            {
                if (ut.Language == Languages.SelectedLanguage)
                {
                    if (ut.Branch.BranchNumber == branch)
                    {
                        pickedText = ut;
                        break;
                    }

                    if (ut.Branch.BranchNumber == UserTextBranch.UndefinedBranchNumber)
                    {
                        pickedText = ut;
                    }
                }
            }

            translated = pickedText != null;

            return translated ? pickedText.Text : UndefinedCode(code);
        }

        public string GetText(string code, out bool translated)
        {
            return GetText(code, out translated, SelectedBranch);
        }

        public string GetText(string code)
        {
            return GetText(code, out bool translated);
        }

        public void AddText(string code, string text)
        {
            this.Languages.SelectedLanguage.Add(code, text, SelectedBranch, false);
        }
    }
}
