using System.Linq;
using System.Xml.Linq;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Extension methods for <see cref="XDocument"/>.
    /// </summary>
    public static class XDocumentExtensions
    {
        /// <summary>
        /// The root element, which must have the given name; otherwise <see cref="InvalidFormatException"/>.
        /// </summary>
        public static XElement GetUniqueRequiredElement(this XDocument document, string name)
        {
            var elements = document.Elements(XName.Get(name)).ToList();
            if (elements.Count != 1)
                throw new InvalidFormatException($"Exactly one element '{name}' is required.");
            return elements[0];
        }
    }
}
