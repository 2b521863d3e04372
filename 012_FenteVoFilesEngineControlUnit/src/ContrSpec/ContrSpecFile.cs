/*
 * Entry point for controller specification files. It reads an XML document from a file or stream
 * and fills a list of specs from a CONTRSPECS root. It can then return the spec with a given id,
 * but only if one of its controllers matches the request. Load errors come out as the two
 * exception types defined here.
 */
using System;
using System.IO;
using System.Xml;

using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Files.EngineControlUnit.ContrSpec
{
    /// <summary>
    /// Has an empty message; the cause is carried only by the inner exception.
    /// </summary>
    public class ContrSpecFileParserException : ApplicationException
    {
        public ContrSpecFileParserException(Exception innerException)
            : base(string.Empty, innerException)
        { }
    }

    /// <summary>
    /// The message passed here is the missing file name.
    /// </summary>
    public class ContrSpecFileDoesNotExistException : ApplicationException
    {
        public ContrSpecFileDoesNotExistException(string message)
            : base(message)
        { }
    }
    /// <summary>
    /// Element names used when parsing; comparisons with them are case-sensitive.
    /// </summary>
    public class ContrSpecXMLTags
    {
        public const string ContrSpecs = "CONTRSPECS";
        public const string ContrSpec = "CONTRSPEC";
        public const string Controller = "CONTROLLER";
        public const string Condition = "CONDITION";
        public const string Branch = "BRANCH";
        public const string Exclusion = "EXCLUSION";
    }

    public class ContrSpecFile
    {
        public ContrSpecFile()
        {
            this.ContrSpecList = new ContrSpecContrSpecList(this);
        }

        public ContrSpecContrSpecList ContrSpecList { get; private set; }

        /// <summary>
        /// Returns null if the id is unknown or if no controller in that spec matches; the matching
        /// controller itself is not returned.
        /// </summary>
        public ContrSpecContrSpec FindContrSpec(ControllerType? controllerType, int cfgFormat, int branch,
                ApplicationVersion swVersion, string contrSpecID)
        {
            ContrSpecContrSpec contrSpec = ContrSpecList.FindContrSpec(contrSpecID);
            if (contrSpec != null && contrSpec.FindController(controllerType, cfgFormat, branch, swVersion) != null)
            {
                return contrSpec;
            }
            return null;
        }

        public void LoadFromFile(string filename)
        {
            // A missing file raises its own exception before anything is opened, so it is not
            // wrapped as a parser error.
            if (!File.Exists(filename))
            {
                throw new ContrSpecFileDoesNotExistException(filename);
            }
            using (FileStream stream = File.OpenRead(filename))
            {
                LoadFromStream(stream);
            }
        }
        /// <summary>
        /// Loading appends to the current list, so a second successful load adds to the specs from
        /// earlier loads.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            try 
                {         
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                XmlNode doc_element = doc.DocumentElement;
                if(doc_element != null)
                {
                    // A root element with another name loads nothing and raises no error.
                    if (doc_element.Name == ContrSpecXMLTags.ContrSpecs)
                    {
                        ContrSpecList.LoadFromXML(doc_element);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure replaces the list with an empty one, which also drops specs from
                // earlier loads, and then wraps the cause.
                this.ContrSpecList = new ContrSpecContrSpecList(this);
                throw new ContrSpecFileParserException(ex);
            }
        }

    }
}
