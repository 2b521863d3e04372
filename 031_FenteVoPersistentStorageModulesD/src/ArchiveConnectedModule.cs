/*
 * Holds one module's index, type, software and hardware versions and address, and writes and reads
 * them under fixed keys through ISerializable. A "MyVersion" marker of 1.0 is stored alongside the
 * data, and the serialization constructor fills the properties back only when that marker matches.
 * Equals compares all five data fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using FenteVo.PersistentStorageModules.Dto.Helper;

namespace FenteVo.PersistentStorageModules.Dto
{
    [Serializable]
    public class ArchiveConnectedModule : ISerializable
    {
        private static readonly Version CurrentItemVersion = new Version(1, 0);

        public int Index { get; set; }
        public string Type { get; set; }
        public Version SwVersion { get; set; }
        public Version HwVersion { get; set; }
        public uint Address { get; set; }


        public ArchiveConnectedModule()
        {
        }
        
        public ArchiveConnectedModule(SerializationInfo info, StreamingContext context)
        {
            var vers = (Version) info.GetValue("MyVersion", typeof(Version));
            // Version's == compares by value, but 1.0 and 1.0.0 are not equal because a missing
            // build number counts as -1. On any mismatch every property keeps its default, so
            // Index is 0 and Type is null.
            if (vers == CurrentItemVersion)
            {
                Index = info.GetInt32("Index");
                Type = info.GetString("Type");
                SwVersion = (Version) info.GetValue("SwVersion", typeof(Version));
                HwVersion = (Version) info.GetValue("HwVersion", typeof(Version));
                Address = info.GetUInt32("Address");
            }
        }

        public override bool Equals(object obj)
        {
            var dto = obj as ArchiveConnectedModule;

            // Static object.Equals treats two nulls as equal, so two modules with no Type or
            // versions still match.
            return dto != null &&
                   Equals(Address, dto.Address) &&
                   Equals(HwVersion, dto.HwVersion) &&
                   Equals(Index, dto.Index) &&
                   Equals(SwVersion, dto.SwVersion) &&
                   Equals(Type, dto.Type);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// These key names must stay identical to the ones the serialization constructor reads by
        /// name.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Index", Index);
            info.AddValue("Type", Type);
            info.AddValue("SwVersion", SwVersion);
            info.AddValue("HwVersion", HwVersion);
            info.AddValue("Address", Address);
            info.AddValue("MyVersion", CurrentItemVersion);
        }
    }
}
