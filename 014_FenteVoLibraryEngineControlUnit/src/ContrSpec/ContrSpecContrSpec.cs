/*
 * Builds one controller specification from an XML element. It reads the id and extends values, and
 * when extends names a specification already in the parent list, it copies that one's controllers
 * before loading its own. The base must come earlier in the document, because the parent list
 * holds only the entries added so far.
 */
using System;
using System.Xml;
using System.Linq;

namespace FenteVo.Library.EngineControlUnit.ContrSpec
{
    public class ContrSpecContrSpec
    {
        public ContrSpecContrSpec(XmlNode node, ContrSpecContrSpecList parent)
        {
            // Parent and Controllers must be set before LoadFromXML, which reads both.
            Parent = parent;
            Controllers = new ContrSpecControllerList();
            LoadFromXML(node);
        }

        private void LoadFromXML(XmlNode node)
        {
            ID = CustomXMLParser.GetAttributeOrSubTagStringValue(node, ContrSpecXMLAttributes.ID);
            Extends = CustomXMLParser.GetAttributeOrSubTagStringValue(node, ContrSpecXMLAttributes.Extends);
            if (Extends == null)
            {
                Extends = String.Empty;
            }
            else
            {
                try
                {
                    // An unknown extends id copies nothing but keeps its value. Duplicate ids make
                    // Single throw, and the catch then clears Extends with nothing inherited.
                    if (Parent.Exists(i => i.ID == Extends))
                    {
                        ContrSpecContrSpec contrSpec = Parent.Single(i => i.ID == Extends);
                        Controllers.AddRange(contrSpec.Controllers);
                    }
                }
                catch
                {
                    Extends = String.Empty;
                }
            }

            Controllers.LoadFromXML(node);
        }

        #region Properties

        public string Extends { get; private set; }
        public string ID { get; private set; }
        public ContrSpecContrSpecList Parent { get; private set; }
        public ContrSpecControllerList Controllers { get; private set; }

        #endregion

        #region Methods

        public ContrSpecController FindController(FenteVo.GlobalShared.ControllerType? controllerType, int cfgFormat, int branch, Cooperation.ApplicationVersion swVersion)
        {
            return Controllers.FindController(controllerType, cfgFormat, branch, swVersion);
        }

        #endregion
    }
}
