/*
 * Builds one controller specification from its XML node by reading its id and optional extends
 * value. If extends names a spec already in the parent list, that spec's controllers are copied in
 * first, and then the node's own CONTROLLER children are appended. Lookups are passed on to the
 * controller list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    public class ContrSpecContrSpec
    {
        public ContrSpecContrSpec(XmlNode node, ContrSpecContrSpecList parent)
        {
            this.Parent = parent;
            this.Controllers = new ContrSpecControllerList();

            this.LoadFromXML(node);
        }
        private void LoadFromXML(XmlNode node)
        {
            // The parent link must already be set, because it is used here to resolve extends.
            this.ID = CustomXMLParser.GetAttributeOrSubTagStringValue(node, "id");
            this.Extends = CustomXMLParser.GetAttributeOrSubTagStringValue(node, "extends");
            if (this.Extends == null)
            {
                this.Extends = string.Empty;
            }
            else
            {
                // Only specs already added to the parent list can be found, and this spec is added
                // only after its constructor returns, so extends can only refer to an earlier
                // CONTRSPEC.
                try
                {
                    // If the id is not found, nothing is inherited, but Extends keeps the
                    // unresolved value.
                    if (this.Parent.Exists(i => i.ID == this.Extends))
                    {
                        // Single throws when several specs share the id; the catch then clears
                        // Extends, and nothing is inherited because AddRange is not reached.
                        ContrSpecContrSpec parentContrSpec = this.Parent.Single(i => i.ID == this.Extends);
                        this.Controllers.AddRange(parentContrSpec.Controllers);
                    }
                }
                catch
                {
                    this.Extends = string.Empty;
                }
            }
            // Own controllers come after the inherited ones, and FindController returns the first
            // match, so an inherited controller takes precedence.
            this.Controllers.LoadFromXML(node);
        }

        public string Extends { get; private set; }
        public string ID { get; private set; }
        public ContrSpecContrSpecList Parent { get; private set; }
        public ContrSpecControllerList Controllers { get; private set; }

        public ContrSpecController FindController(ControllerType? controllerType, int cfgFormat, int branch, ApplicationVersion swVersion)
        {
            return Controllers.FindController(controllerType, cfgFormat, branch, swVersion);
        }
    }
}
