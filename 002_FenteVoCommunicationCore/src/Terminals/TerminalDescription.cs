using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using FenteVo.Cooperation;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.Core.Terminals
{
    /// <summary>
    /// Pack = 1 makes the marshalled size match the byte layout received from the device with no
    /// padding; field order and types must match that layout exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TerminalDescriptionData
    {
        internal byte FormatVersion { get; set; }
        internal byte StructureLength { get; set; }
        internal byte TerminalId { get; set; }
        internal byte Branch { get; set; }
        internal byte TerminalInstance { get; set; }

        internal byte Reserve { get; set; }

        internal ushort SWVersionMN { get; set; }
        internal ushort SWVersionPB { get; set; }
        internal ushort Features { get; set; }
        internal ushort Status { get; set; }
        internal byte SupportedCfgTermMin { get; set; }
        internal byte SupportedCfgTermMax { get; set; }
        internal ushort ReqImagesVersionMN { get; set; }
        internal ushort ReqImagesVersionPB { get; set; }

        internal ushort ActImagesVersionMN { get; set; }
        internal ushort ActImagesVersionPB { get; set; }
        internal long ActImagesMD5Bytes0To7 { get; set; }
        internal long ActImagesMD5Bytes8To15 { get; set; }
        internal ushort ReqFontsVersionMN { get; set; }
        internal ushort ReqFontsVersionPB { get; set; }

        internal ushort ActFontsVersionMN { get; set; }
        internal ushort ActFontsVersionPB { get; set; }
        internal long ActFontsMD5Bytes0To7 { get; set; }
        internal long ActFontsMD5Bytes8To15 { get; set; }
    }

    /// <summary>
    /// Represents a single terminal description.
    /// </summary>
    public class TerminalDescription
    {
        /// <summary>
        /// The expected size of one description, used both to split the received buffer and to
        /// validate StructureLength.
        /// </summary>
        internal static readonly int DataLength = Marshal.SizeOf(typeof(TerminalDescriptionData));

        /// <summary>
        /// Gets <see cref="TerminalIdentification"/>.
        /// </summary>
        public TerminalIdentification TerminalIdentification { get; }

        /// <summary>
        /// Gets a branch of the Terminal control's Terminal Bus.
        /// </summary>
        public byte Branch { get; }

        /// <summary>
        /// Gets a terminal firmware version.
        /// </summary>
        public ApplicationVersion SoftwareVersion { get; }

        /// <summary>
        /// Gets <see cref="TerminalDescriptionFeatures"/>.
        /// </summary>
        public TerminalDescriptionFeatures Features { get; }

        /// <summary>
        /// Gets <see cref="TerminalDescriptionStatus"/>.
        /// </summary>
        public TerminalDescriptionStatus Status { get; }

        /// <summary>
        /// Gets a minimum terminal index that can be used by configuration. 
        /// The lowest address used for identification and programming 
        /// of individual terminals within the CAN network.
        /// </summary>
        public byte SupportedCfgTerminalMin { get; }

        /// <summary>
        /// Gets a maximum terminal index that can be used by configuration. 
        /// The highest address used for identification and programming 
        /// of individual terminals within the CAN network.
        /// </summary>
        public byte SupportedCfgTerminalMax { get; }

        /// <summary>
        /// Gets images version required by the terminal.
        /// </summary>
        public ApplicationVersion RequiredImagesVersion { get; }

        /// <summary>
        /// Gets images version existing in the terminal.
        /// </summary>
        public ApplicationVersion ActualImagesVersion { get; }

        /// <summary>
        /// Gets a MD5 hash of existing images.
        /// </summary>
        public byte[] ActualImagesMd5Hash { get; }

        /// <summary>
        /// Gets fonts version required by the terminal.
        /// </summary>
        public ApplicationVersion RequiredFontsVersion { get; }

        /// <summary>
        /// Gets fonts version existing in the terminal.
        /// </summary>
        public ApplicationVersion ActualFontsVersion { get; }

        /// <summary>
        /// Gets a MD5 hash of existing fonts.
        /// </summary>
        public byte[] ActualFontsMd5Hash { get; }

        internal TerminalDescription(IEnumerable<byte> sourceData)
        {
            // The struct is filled from raw bytes before any check, so the version and length are
            // validated only after mapping.
            var descriptionData = sourceData.ToStruct<TerminalDescriptionData>();
            // Only format version 1 is accepted, and the self-declared length must equal this
            // struct's size.
            CheckVersionAndLength(descriptionData);

            TerminalIdentification = new TerminalIdentification
            {
                TerminalId = descriptionData.TerminalId,
                TerminalInstance = descriptionData.TerminalInstance
            };
            Branch = descriptionData.Branch;
            SoftwareVersion = new ApplicationVersion(descriptionData.SWVersionMN, descriptionData.SWVersionPB);
            Features = new TerminalDescriptionFeatures(descriptionData.Features);
            Status = new TerminalDescriptionStatus(descriptionData.Status);
            SupportedCfgTerminalMin = descriptionData.SupportedCfgTermMin;
            SupportedCfgTerminalMax = descriptionData.SupportedCfgTermMax;
            RequiredImagesVersion = new ApplicationVersion(descriptionData.ReqImagesVersionMN, descriptionData.ReqImagesVersionPB);
            ActualImagesVersion = new ApplicationVersion(descriptionData.ActImagesVersionMN, descriptionData.ActImagesVersionPB);
            // The 16-byte MD5 is transported as two 64-bit fields; BitConverter uses machine byte
            // order, so the bytes come back in wire order only on little-endian hosts.
            ActualImagesMd5Hash = ConcatToBytes(descriptionData.ActImagesMD5Bytes0To7, descriptionData.ActImagesMD5Bytes8To15);
            RequiredFontsVersion = new ApplicationVersion(descriptionData.ReqFontsVersionMN, descriptionData.ReqFontsVersionPB);
            ActualFontsVersion = new ApplicationVersion(descriptionData.ActFontsVersionMN, descriptionData.ActFontsVersionPB);
            ActualFontsMd5Hash = ConcatToBytes(descriptionData.ActFontsMD5Bytes0To7, descriptionData.ActFontsMD5Bytes8To15);
        }

        private static void CheckVersionAndLength(TerminalDescriptionData descriptionData)
        {
            const int minFormatVersion = 1;
            const int maxFormatVersion = 1;

            if (descriptionData.FormatVersion > maxFormatVersion || descriptionData.FormatVersion < minFormatVersion)
            {
                throw TerminalDescriptions.CreateParseException(
                    $"Version {descriptionData.FormatVersion} of terminal description is not supported.");
            }

            var expectedLength = DataLength;
            var actualLength = descriptionData.StructureLength;
            if (expectedLength != actualLength)
            {
                throw TerminalDescriptions.CreateParseException(
                    $"Invalid length of description data: expected {expectedLength} B, actual {actualLength} B.");
            }
        }

        private static byte[] ConcatToBytes(long bytes0To7, long bytes8To15)
        {
            return BitConverter.GetBytes(bytes0To7).Concat(BitConverter.GetBytes(bytes8To15)).ToArray();
        }
    }

    /// <summary>
    /// Represents features of a terminal.
    /// </summary>
    public class TerminalDescriptionFeatures
    {
        /// <summary>
        /// Gets a flag of Splashcreen content ownership.
        /// </summary>
        public bool IsSplashScreenSupported { get; }

        /// <summary>
        /// Gets a flag of Service screen content ownership. 
        /// Affects status status and feature bits.
        /// </summary>
        public bool IsServiceScreenSupported { get; }

        /// <summary>
        /// Gets a flag of Images data ownership.
        /// </summary>
        public bool IsImagesDataSupported { get; }

        /// <summary>
        /// Gets a flag of Fonts data ownership
        /// </summary>
        public bool IsFontsDataSupported { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalDescriptionFeatures"/> class.
        /// </summary>
        /// <param name="sourceData">The source date.</param>
        public TerminalDescriptionFeatures(ushort sourceData)
        {
            // Feature bits: 0 splash screen, 1 service screen, 2 images, 3 fonts; higher bits are
            // ignored.
            IsSplashScreenSupported = BitsOperator.GetBit(sourceData, 0);
            IsServiceScreenSupported = BitsOperator.GetBit(sourceData, 1);
            IsImagesDataSupported = BitsOperator.GetBit(sourceData, 2);
            IsFontsDataSupported = BitsOperator.GetBit(sourceData, 3);
        }
    }

    /// <summary>
    /// Represents status of content of a terminal.
    /// </summary>
    public class TerminalDescriptionStatus
    {
        /// <summary>
        /// Gets a flag of common firmware in terminal image is software assigned,
        /// thus firmware must be valid for this controller series and the validity must be confirmed.
        /// </summary>
        public bool IsFirmwareValid { get; }

        /// <summary>
        /// Gets a flag of validity of terminal Image Data.
        /// </summary>
        public bool AreImagesValid { get; }

        /// <summary>
        /// Gets a flag of Terminal Fonts data validity.
        /// </summary>
        public bool AreFontsValid { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalDescriptionStatus"/> class.
        /// </summary>
        /// <param name="sourceData">The source data.</param>
        public TerminalDescriptionStatus(ushort sourceData)
        {
            // Status bits: 0 firmware, 1 images, 2 fonts; higher bits are ignored.
            IsFirmwareValid = BitsOperator.GetBit(sourceData, 0);
            AreImagesValid = BitsOperator.GetBit(sourceData, 1);
            AreFontsValid = BitsOperator.GetBit(sourceData, 2);
        }
    }
}
