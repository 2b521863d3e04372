/*
 * Reads the branch attribute of one compatibleArchive element into Branch. It falls back to -1
 * when the attribute is missing or is not a valid short.
 */
using System;
using System.Xml.Linq;

namespace FenteVo.NanoEdit.Shared
{
    public class CompatibleArchive
    {
        private const short Undefined = -1;

        public short Branch { get; private set; }

        public void LoadCompatibleArchive(XElement element)
        {
            try
            {
                Branch = (short)element.Attribute("branch");
            }
            catch
            {
                Branch = Undefined;
            }
        }
    }
}
