/*
 * Holds one display's clone settings: address, firmware file and version, font file, code page and
 * version, and display type. It serializes them under fixed keys with a "MyVersion" marker of 1.0.
 * The serialization constructor fills the properties only when the stored marker equals 1.0, and
 * Equals compares all seven values.
 */
using System;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class CloneDisplay : ISerializable
    {
        private static readonly Version CurrentItemVersion = new Version(1, 0);

        public uint Address { get; set; }
        public string FwFileName { get; set; }
        public Version FirmwareVersion { get; set; }
        public string FontFileName { get; set; }
        public int FontCodePage { get; set; }
        public Version FontVersion { get; set; }
        public int DisplayType { get; set; }
        
        public CloneDisplay()
        {
        }
        
        public CloneDisplay(SerializationInfo info, StreamingContext context)
        {
            var vers = (Version) info.GetValue("MyVersion", typeof(Version));
            // Any other marker, including 1.0.0, leaves every property at its default: Address 0,
            // integers 0, and strings and versions null.
            if (vers == CurrentItemVersion)
            {
                Address = info.GetUInt32("Address");
                FwFileName = info.GetString("FwFileName");
                FirmwareVersion = (Version) info.GetValue("FirmwareVersion", typeof(Version));
                FontFileName = info.GetString("FontFileName");
                FontCodePage = info.GetInt32("FontCodePage");
                FontVersion = (Version) info.GetValue("FontVersion", typeof(Version));
                DisplayType = info.GetInt32("DisplayType");
            }
        }
        
        public override bool Equals(object obj)
        {
            var dto = obj as CloneDisplay;
            // Compares field by field through static object.Equals, where two nulls match and
            // integer fields are boxed before comparing.
            return dto != null &&
                   Equals(Address, dto.Address) &&
                   Equals(FwFileName, dto.FwFileName) &&
                   Equals(FontFileName, dto.FontFileName) &&
                   Equals(FirmwareVersion, dto.FirmwareVersion) &&
                   Equals(FontCodePage, dto.FontCodePage) &&
                   Equals(FontVersion, dto.FontVersion) &&
                   Equals(DisplayType, dto.DisplayType);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The keys must stay identical to the ones the serialization constructor reads by name.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Address", Address);
            info.AddValue("FwFileName", FwFileName);
            info.AddValue("FirmwareVersion", FirmwareVersion);
            info.AddValue("FontFileName", FontFileName);
            info.AddValue("FontCodePage", FontCodePage);
            info.AddValue("FontVersion", FontVersion);
            info.AddValue("DisplayType", DisplayType);
            info.AddValue("MyVersion", CurrentItemVersion);
        }
    }
}
