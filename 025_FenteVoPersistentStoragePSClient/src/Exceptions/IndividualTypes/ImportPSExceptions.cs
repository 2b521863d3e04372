using System;
using System.Xml;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes
{
    /// <summary>
    /// An import xml file (of a package or folder) that could not be processed completely.
    /// </summary>
    public class ImportXmlFileProcessingPSException : PSException
    {
        public ImportXmlFileProcessingPSException(Exception innerException, string xmlFile)
            : base(xmlFile + ": " + innerException.Message, innerException)
        {
            XmlFile = xmlFile;
        }

        public ImportXmlFileProcessingPSException(string message, string xmlFile) : base(message)
        {
            XmlFile = xmlFile;
        }

        public string XmlFile { get; }
    }

    /// <summary>
    /// An entity whose version is newer than the importer reads.
    /// </summary>
    public class ImportObjectVersionNotSupportedPSException : ImportXmlFileProcessingPSException
    {
        public ImportObjectVersionNotSupportedPSException(string message, Version version, Version maxVersion, string xmlFile)
            : base(message, xmlFile)
        {
            Version = version;
            MaxVersion = maxVersion;
        }

        public Version Version { get; }
        public Version MaxVersion { get; }
    }

    /// <summary>
    /// An entity that the server did not take.
    /// </summary>
    public class ImportEntityPSException : ImportXmlFileProcessingPSException
    {
        public ImportEntityPSException(string message, CoreObjectType type, string xmlFile) : base(message, xmlFile)
        {
            Type = type;
        }

        public CoreObjectType Type { get; }
    }

    /// <summary>
    /// An import file that could not be read.
    /// </summary>
    public class ImportFileLoadingPSException : ImportXmlFileProcessingPSException
    {
        public ImportFileLoadingPSException(Exception innerException, string file) : base(innerException, file)
        {
        }
    }

    /// <summary>
    /// An import file that is no well-formed xml.
    /// </summary>
    public class ImportFileLoadingXmlFormatPSException : ImportFileLoadingPSException
    {
        public ImportFileLoadingXmlFormatPSException(XmlException innerException, string file) : base(innerException, file)
        {
        }
    }
}
