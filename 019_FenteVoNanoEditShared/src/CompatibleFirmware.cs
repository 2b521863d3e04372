/*
 * Describes one firmware entry from the compatibility XML. LoadFromXml reads the controller id,
 * the application branch, the normal and DFU product ids and the nested compatibleArchive elements
 * from one firmware element. Each attribute is read in its own try block, so a missing or
 * unparsable value falls back to its own sentinel without stopping the other reads.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace FenteVo.NanoEdit.Shared
{
    public class CompatibleFirmware
    {
        private const string HexPrefix = "0x";

        public const short Undefined = -1;
        public const short Unknown = -2;
        /// <summary>
        /// A product id of 0 means no product id was given, and Controller.IsFwCompatible treats it
        /// as matching any pid.
        /// </summary>
        public const ushort UndefinedPid = 0;

        public enum Compatibility { Unknown, Compatible, InCompatible }

        public CompatibleFirmware()
        {
            ControllerId = Undefined;
            ApplicationBranch = Undefined;
            Pid = UndefinedPid;
            PidDfu = UndefinedPid;
        }

        /// <summary>
        /// Pid and PidDfu keep the ushort default of 0, which equals UndefinedPid, and
        /// CompatibleArchives stays null until LoadFromXml runs.
        /// </summary>
        public CompatibleFirmware(short identifier, short branch)
        {
            ControllerId = identifier;
            ApplicationBranch = branch;
        }

        public void LoadFromXml(XElement element)
        {
            try
            {
                ControllerId = (short)element.Attribute("id");
            }
            catch
            {
                ControllerId = Undefined;
            }
            try
            {
                ApplicationBranch = (short)element.Attribute("branch");
            }
            catch
            {
                ApplicationBranch = Undefined;
            }
            try
            {
                // A missing attribute makes ReadHexPidAttribute throw on .Value, and that lands in
                // the catch below.
                Pid = ReadHexPidAttribute(element, "pid");
            }
            catch
            {
                Pid = UndefinedPid;
            }
            try
            {
                PidDfu = ReadHexPidAttribute(element, "piddfu");
            }
            catch
            {
                PidDfu = UndefinedPid;
            }

            LoadCompatibleArchives(element);
        }

        private ushort ReadHexPidAttribute(XElement element, XName attribute)
        {
            string value = element.Attribute(attribute).Value.ToLower();
            // Text without the 0x prefix is parsed as decimal. "0x1A" is lowercased to "0x1a" and
            // parsed as hex 1a, which is 26. Values above 65535 or with bad digits throw, and
            // LoadFromXml turns that into UndefinedPid.
            if (!value.StartsWith(HexPrefix)) { return ushort.Parse(value); }

            return ushort.Parse(value.Substring(HexPrefix.Length), NumberStyles.HexNumber);
        }

        private void LoadCompatibleArchives(XElement element)
        {
            // A new list replaces any earlier one, so calling LoadFromXml again does not pile up
            // archives.
            CompatibleArchives = new List<CompatibleArchive>();
            var elements = element.Elements("compatibleArchive");

            foreach (var el in elements)
            {
                var archive = new CompatibleArchive();
                archive.LoadCompatibleArchive(el);
                CompatibleArchives.Add(archive);
            }
        }

        public short ControllerId { get; private set; }
        public short ApplicationBranch { get; private set; }
        public ushort Pid { get; private set; }
        public ushort PidDfu { get; private set; }
        public List<CompatibleArchive> CompatibleArchives { get; private set; }
    }
}
