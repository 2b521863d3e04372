/*
 * Loads controller specifications from an XML file or stream and looks them up by id together with
 * controller criteria. LoadFromStream appends to the existing list, so loading twice adds entries
 * again. A missing file raises ContrSpecFileDoesNotExistException before any parsing.
 */
using System;
using System.IO;
using System.Xml;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Library.EngineControlUnit.ContrSpec
{
    public class ContrSpecFile
    {
        public ContrSpecFile()
        {
            ContrSpecList = new ContrSpecContrSpecList(this);
        }

        #region Properties

        public ContrSpecContrSpecList ContrSpecList { get; private set; }

        #endregion

        #region Methods

        public ContrSpecContrSpec FindContrSpec(ControllerType? controllerType, int cfgFormat, int branch, Cooperation.ApplicationVersion swVersion, string contrSpecID)
        {
            ContrSpecContrSpec contrSpec = ContrSpecList.FindContrSpec(contrSpecID);
            // A spec whose id matches but has no controller for the given type, format, branch and
            // version counts as not found.
            if (contrSpec != null && contrSpec.FindController(controllerType, cfgFormat, branch, swVersion) != null)
            {
                return contrSpec;
            }
            else
                return null;
        }

        public void LoadFromFile(string filename)
        {
            if (!File.Exists(filename))
                throw new ContrSpecFileDoesNotExistException(filename);

            using (FileStream fs = File.OpenRead(filename))
            {
                LoadFromStream(fs);
            }
        }

        public void LoadFromStream(Stream stream)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(stream);

                XmlNode nodeContrSpecs = doc.DocumentElement;
                // A root other than CONTRSPECS loads nothing and raises no error.
                if (nodeContrSpecs != null && nodeContrSpecs.Name == ContrSpecXMLTags.ContrSpecs)
                {
                    ContrSpecList.LoadFromXML(nodeContrSpecs);
                }
            }
            catch (Exception e)
            {
                // On failure the partly filled list is replaced by an empty one, and the cause is
                // wrapped in the parser exception.
                ContrSpecList = new ContrSpecContrSpecList(this);
                throw new ContrSpecFileParserException(e);
            }
        }

        #endregion


    }
}
