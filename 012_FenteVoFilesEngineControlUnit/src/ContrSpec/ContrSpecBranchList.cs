/*
 * Gathers the BRANCH children of an XML node into a list and reports whether a branch number and
 * software version fall inside the range of at least one of them.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using FenteVo.Cooperation;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public class ContrSpecBranchList : List<ContrSpecBranch>
    {
        public void LoadFromXML(XmlNode node)
        {
            XmlNode subNode = node.FirstChild;
            while (subNode != null)
            {
                if (subNode.Name == "BRANCH")
                {
                    Add(new ContrSpecBranch(subNode));
                }
                subNode = subNode.NextSibling;
            }
        }
        /// <summary>
        /// Returns true at the first entry whose branch matches and whose version range holds; an
        /// empty list returns false.
        /// </summary>
        public bool Supports(int branch, ApplicationVersion swVersion)
        {
            foreach (ContrSpecBranch branchSpec in this)
            {
                // A branch of -1 in an entry matches any requested branch.
                if (branchSpec.Branch == -1 || branchSpec.Branch == branch)
                {
                    // Both version bounds are inclusive, and a null bound leaves that side open,
                    // so an entry with neither bound accepts every version.
                    if ((branchSpec.SoftwareVersion == null || swVersion.CompareTo(branchSpec.SoftwareVersion) >= 0)
                        && (branchSpec.SoftwareVersionTo == null || swVersion.CompareTo(branchSpec.SoftwareVersionTo) <= 0))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
