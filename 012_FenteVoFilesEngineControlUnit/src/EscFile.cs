/*
 * Loads an ECU container from a file or stream. The path sets FileName, and the .esc extension,
 * compared case-insensitively, marks the content as encrypted. The stream is parsed into an
 * XmlDocument, and its root element is passed to LoadFromXml.
 */
using System;
using System.IO;
using System.Xml;
using FenteVo.Cooperation;

namespace FenteVo.Files.EngineControlUnit
{
    /// <summary>
    /// Extensions of different file types
    /// </summary>
    public class EcuExtensions
    {
        public const string Esl = ".esl";
        public const string Esf = ".esf";
        public const string Esc = ".esc";
    }

    /// <summary>
    /// File container
    /// </summary>
    public class CustomEcuFile : CustomEcuVersionInfo
    {
        #region Public methods
        public CustomEcuFile()
        {}
        /// <summary>
        /// Loading happens at construction, so file or XML errors are thrown from the constructor.
        /// </summary>
        public CustomEcuFile(string fileName) : this()
		{
            LoadFromFile(fileName);
		}

        public void LoadFromFile(string fileName)
        {
            // FileName is assigned before the file is opened, so it keeps the path even if opening
            // or parsing throws.
            FileName = fileName;
            bool encrypted = Path.GetExtension(fileName).Equals(EcuExtensions.Esc, StringComparison.OrdinalIgnoreCase);
            // The file is opened read-only and closed as soon as parsing finishes.
            using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                LoadFromStream(fileStream, encrypted);
            }
        }

        /// <summary>
        /// The default reads plain XML and ignores isEncrypted; an override can decode the stream
        /// first.
        /// </summary>
        protected virtual void LoadXmlDocument(Stream stream, bool isEncrypted, XmlDocument document)
        {
            document.Load(stream);
        }		

		/// <summary>
		/// Load from XML
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="isEncrypted"></param>
		public void LoadFromStream(Stream stream, bool isEncrypted)
		{
            var doc = new XmlDocument();
            LoadXmlDocument(stream, isEncrypted, doc);
			LoadFromXml(doc.DocumentElement);
		}
        #endregion Public methods

        #region Public properties
        /// <summary>
        /// Used file
        /// </summary>
        public string FileName { get; private set; }
        #endregion Public properties
    }
}
