/*
 * Keeps the languages of one text set together with the code and branch lists they share, and
 * tracks which language is selected. Languages are found or created through Add, which
 * SelectLanguage also uses. CheckConsistency keeps the languages added here keyed either all by
 * region or all by culture.
 */
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// Container for languages of user texts
    /// </summary>
    public class UserLanguages : List<UserLanguage>
    {
        #region Properties
        public UserTextBranches Branches { get; private set; }

        public TextCodes Codes { get; private set; }

        public UserLanguage SelectedLanguage { get; private set; }
        #endregion

        #region Constructors
        public UserLanguages(TextCodes codes, UserTextBranches branches)
        {
            Codes = codes;
            Branches = branches;
        }
        #endregion

        /// <summary>
        /// Matches on region or on culture, whichever is given. A match returns the existing
        /// instance without the consistency check, so repeated calls for one language create it
        /// only once.
        /// </summary>
        public UserLanguage Add(RegionInfo regionInfo, CultureInfo cultureInfo)
        {
            foreach (UserLanguage l in this) // Look at all languages if avaiable
            {
                if ((regionInfo != null && Equals(l.Region, regionInfo)) ||
                    (cultureInfo != null && Equals(l.Culture, cultureInfo)))
                {
                    return l;
                }
            }

            CheckConsistency(regionInfo, cultureInfo);

            var newLanguage = new UserLanguage(this, regionInfo, cultureInfo);
            Add(newLanguage);

            return newLanguage;
        }

        public void LoadFromXml(XmlNode languagesNode)
        {
            // Process user text files
            for (XmlNode nl = languagesNode.FirstChild; nl != null; nl = nl.NextSibling)
            {
                if (nl.NodeType == XmlNodeType.Element)
                {
                    var userLanguage = new UserLanguage(this);
                    userLanguage.LoadFromXml(nl);
                    // Runs before the parsed language joins the list, so for the first language it
                    // checks only that exactly one of region or culture is set.
                    CheckConsistency(userLanguage.Region, userLanguage.Culture);
                    Add(userLanguage);
                }
            }

            // Select first language if avaiable
            if (Count > 0)
            {
                // The first loaded language matches itself exactly, so this selects it without
                // adding anything.
                SelectLanguage(this[0].Region, this[0].Culture);
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlTags.Languages);

            foreach (UserLanguage l in this)    // Process languages
            {
                l.SaveToXml(writer);    // Save language
            }

            writer.WriteEndElement();
        }

        public void SelectLanguage(RegionInfo region, CultureInfo culture)
        {
            CheckConsistency(region, culture);
            // An exact match on both properties is taken first; otherwise Add returns a language
            // matching one of them or creates a new one.
            SelectedLanguage = this.FirstOrDefault(l =>
                Equals(l.Region, region) && Equals(l.Culture, culture)) ?? Add(region, culture);
        }

        private void CheckConsistency(RegionInfo region, CultureInfo culture)
        {
            // Throws when both or neither are given, or when the kind given differs from that of
            // the first language; an empty list enforces only the first rule.
            if (region == null == (culture == null) ||
                ((region != null) && this.FirstOrDefault()?.Culture != null) ||
                ((culture != null) && this.FirstOrDefault()?.Region != null))
            {
                throw new ExternalUserTextsException("Only one of id (region) and culture can be specified in whole xml.");
            }
        }
    }
}
