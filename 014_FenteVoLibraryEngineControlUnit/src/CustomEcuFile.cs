using System;
using System.Xml;
using System.IO;


namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// Specific ECU file that could not be read by standard ECU files reader.
    /// </summary>
    public class CustomEcuFile : CustomEcuVersionInfo
    {
        /// <summary>
        /// Name of the file. Can be long file name ("Ecm file.esc"), short file name ("ECM1.esc") or path to file.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Can be overwritten in inherited class.
        /// Prepares and loads the ECU file by ECU file type.
        /// Decrypts the file if it is encrypted.
        /// </summary>
        /// <param name="stream">XML stream.</param>
        /// <param name="isEncrypted">For *.esc = true.</param>
        /// <param name="document">XML document where to load the file. Be carefull if overwriting!</param>
        protected virtual void LoadXmlDocument(Stream stream, bool isEncrypted, XmlDocument document)
        {
            document.Load(stream);
        }

        /// <summary>
        /// Creates empty ECU file.
        /// </summary>
        public CustomEcuFile()
            : base()
        {
        }

        /// <summary>
        /// Creates ECU file and loads it from file.
        /// </summary>
        /// <param name="fileName">Name of file to open. Can be long file name ("Ecm file.esc"), short file name ("ECM1.esc") or path to file.</param>
        public CustomEcuFile(string fileName)
            : this()
        {
            LoadFromFile(fileName);
        }

        /// <summary>
        /// Loads specified file to load into this object.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            // The name is stored before opening, so it stays set even when opening or parsing
            // throws.
            this.FileName = fileName;

            // Only the ".esc" extension marks a file as encrypted, compared without regard to
            // case; a name without an extension yields an empty string and counts as plain.
            bool encrypted = Path.GetExtension(fileName).Equals(EcuExtensions.Esc, StringComparison.OrdinalIgnoreCase);

            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                LoadFromStream(stream, encrypted);
            }
        }

        /// <summary>
        /// Loads specified stream to load into this object.
        /// </summary>
        public void LoadFromStream(Stream stream, bool isEncrypted)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external entities and DTDs are not fetched while the document
            // loads.
            document.XmlResolver = null;

            // Overrides receive the fresh document and must fill it from the stream; the encrypted
            // flag is passed on here because the base version ignores it and loads plain XML.
            LoadXmlDocument(stream, isEncrypted, document);
           
            // If the stream held no root element, DocumentElement is null and that null is what
            // reaches LoadFromXml.
            LoadFromXml(document.DocumentElement);
        }
    }
}
