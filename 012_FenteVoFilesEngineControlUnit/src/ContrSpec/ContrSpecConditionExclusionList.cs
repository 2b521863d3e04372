/*
 * Shared base for condition and exclusion lists: it loads the records whose tag the subclass names
 * and reports whether any record accepts a format, branch and version.
 */
using System.Collections.Generic;
using System.Xml;

using FenteVo.Cooperation;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public abstract class ContrSpecConditionExclusionList : List<ContrSpecConditionExclusion>
    {
        protected abstract string TagName { get; }
        /// <summary>
        /// Starts at the given node itself and walks its following siblings, not its children,
        /// keeping only those named by TagName.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            while (node != null)
            {
                if (node.Name == TagName)
                {
                    ContrSpecConditionExclusion record = new ContrSpecConditionExclusion(node);
                    Add(record);
                }
                node = node.NextSibling;
            }
        }
        /// <summary>
        /// Returns true at the first record that accepts the input; an empty list gives false.
        /// </summary>
        public bool Supports(int cfgFormat, int branch, ApplicationVersion swVersion)
        {
            foreach (ContrSpecConditionExclusion cond in this)
            {
                if (cond.Supports(cfgFormat, branch, swVersion))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
