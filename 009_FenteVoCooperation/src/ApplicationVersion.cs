using System;
using System.Globalization;
using System.Linq;
using FenteVo.GlobalShared;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// A program or firmware version: major, minor and, where the source carries them, patch and build.
    /// Controllers send it as two words, major * 100 + minor and patch * 1000 + build.
    /// </summary>
    [Serializable]
    public class ApplicationVersion : IComparable<ApplicationVersion>, IComparable
    {
        private readonly ApplicationVersionType _type;

        /// <summary>
        /// A one-byte version packs major and minor as decimal digits: 23 is 2.3.
        /// </summary>
        public ApplicationVersion(byte version)
            : this(version / 10, version % 10)
        {
        }

        /// <summary>
        /// A one-word version is major * 100 + minor.
        /// </summary>
        public ApplicationVersion(ushort majorMinor)
            : this(majorMinor / 100, majorMinor % 100)
        {
        }

        /// <summary>
        /// The two words in one: the high word is major * 100 + minor, the low word patch * 1000 + build.
        /// </summary>
        public ApplicationVersion(uint version)
            : this((ushort)(version >> 16), (ushort)(version & 0xFFFF))
        {
        }

        public ApplicationVersion(ushort majorMinor, ushort patchBuild)
            : this(majorMinor / 100, majorMinor % 100, patchBuild / 1000, patchBuild % 1000)
        {
        }

        public ApplicationVersion(int major, int minor)
        {
            Major = major;
            Minor = minor;
            _type = ApplicationVersionType.MajorMinor;
        }

        public ApplicationVersion(int major, int minor, int patch)
            : this(major, minor)
        {
            Patch = patch;
            _type = ApplicationVersionType.MajorMinorPatch;
        }

        public ApplicationVersion(int major, int minor, int patch, int build)
            : this(major, minor, patch)
        {
            Build = build;
            _type = ApplicationVersionType.MajorMinorPatchBuild;
        }

        /// <summary>
        /// Parses "major.minor[.patch[.build]]".
        /// </summary>
        public ApplicationVersion(string version)
        {
            var parts = version.Split('.').Select(p => int.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
            if (parts.Length < 2 || parts.Length > 4)
                throw new FormatException($"'{version}' is not a version.");
            Major = parts[0];
            Minor = parts[1];
            Patch = parts.Length > 2 ? parts[2] : 0;
            Build = parts.Length > 3 ? parts[3] : 0;
            _type = (ApplicationVersionType)(parts.Length - 2);
        }

        public int Major { get; }

        public int Minor { get; }

        public int Patch { get; }

        public int Build { get; }

        public bool HasBuild => _type == ApplicationVersionType.MajorMinorPatchBuild;

        /// <summary>
        /// The inverse of the <see cref="ApplicationVersion(uint)"/> constructor.
        /// </summary>
        /// <summary>
        /// The version in the framework's form, as the persistent storage's records keep it.
        /// </summary>
        public static implicit operator Version(ApplicationVersion version) =>
            version == null ? null : new Version(version.Major, version.Minor, version.Patch, version.Build);

        public uint ToUint()
        {
            return (uint)(Major * 100 + Minor) << 16 | (uint)(Patch * 1000 + Build);
        }

        /// <summary>
        /// The inverse of the <see cref="ApplicationVersion(byte)"/> constructor.
        /// </summary>
        public byte ToByte()
        {
            return (byte)(Major * 10 + Minor);
        }

        public int CompareTo(ApplicationVersion other)
        {
            if (other == null)
                return 1;
            var result = Major.CompareTo(other.Major);
            if (result == 0) result = Minor.CompareTo(other.Minor);
            if (result == 0) result = Patch.CompareTo(other.Patch);
            return result == 0 ? Build.CompareTo(other.Build) : result;
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as ApplicationVersion);
        }

        public override bool Equals(object obj)
        {
            return obj is ApplicationVersion other && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return (int)ToUint();
        }

        /// <summary>
        /// As many parts as the version carries: "2.3", "2.3.1" or "2.3.1.12".
        /// </summary>
        public override string ToString()
        {
            switch (_type)
            {
                case ApplicationVersionType.MajorMinor:
                    return $"{Major}.{Minor}";
                case ApplicationVersionType.MajorMinorPatch:
                    return $"{Major}.{Minor}.{Patch}";
                default:
                    return $"{Major}.{Minor}.{Patch}.{Build}";
            }
        }
    }
}
