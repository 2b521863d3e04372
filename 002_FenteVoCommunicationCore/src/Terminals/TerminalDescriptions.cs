/*
 * Parses the terminal-description payload read from a controller. It has a three-byte header with
 * version, description count and a length byte, followed by fixed-size description records. The
 * header is checked so that the version is 0 and the remaining bytes equal count ×
 * TerminalDescription.DataLength. The rest is then split into records, each parsed by
 * TerminalDescription. Parse failures here and in TerminalDescription are raised through
 * CreateParseException as ConnectionException with DataNotParsable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Cooperation.Collections;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.Core.Terminals
{
    /// <summary>
    /// Represents terminal descriptions collection and provides methods to get it.
    /// </summary>
    public static class TerminalDescriptions
    {
        private struct DescriptionsData
        {
            internal byte Version;
            internal byte DescriptionCount;
            internal byte Length;
            internal byte[] DescriptionsBytes;
        }

        /// <summary>
        /// Parses the specified data that are got from controller.
        /// </summary>
        /// <param name="sourceData">The source data.</param>
        /// <returns>Returns list of <see cref="TerminalDescription"/> or null if the <paramref name="sourceData"/> are null.</returns>
        public static IEnumerable<TerminalDescription> Parse(byte[] sourceData)
        {
            // Null input returns null, but an array shorter than three bytes fails on indexing.
            if (sourceData == null) return null;

            var descriptionsData = new DescriptionsData
            {
                Version = sourceData[0],
                DescriptionCount = sourceData[1],
                Length = sourceData[2],
                DescriptionsBytes = sourceData.Skip(3).ToArray()
            };

            CheckVersionAndLength(descriptionsData);

            // Select is lazy, so each TerminalDescription is built, and its own checks run, only
            // when the result is enumerated, and again on every enumeration.
            return descriptionsData.DescriptionsBytes.Chunk(TerminalDescription.DataLength).Select(descriptionBytes => new TerminalDescription(descriptionBytes));
        }

        private static void CheckVersionAndLength(DescriptionsData descriptionsData)
        {
            const int maxVersion = 0;

            // Because the field is a byte, only version 0 passes.
            if (descriptionsData.Version > maxVersion)
            {
                throw CreateParseException(
                    $"Version {descriptionsData.Version} of terminal descriptions is not supported.");
            }

            // With the packed 64-byte record, a count of 2 requires exactly 128 bytes after the
            // header, so 131 bytes in total.
            var expectedLength = descriptionsData.DescriptionCount * TerminalDescription.DataLength;
            var actualLength = descriptionsData.DescriptionsBytes.Length;
            if (expectedLength != actualLength)
            {
                throw CreateParseException(
                    $"Invalid length of descriptions data: expected {expectedLength} B, actual {actualLength} B.");
            }
        }

        internal static Exception CreateParseException(string reason)
        {
            // The reason is prefixed with the name of CommunicationObject.TerminalDescriptions, so
            // every parse error identifies its source object.
            return new ConnectionException(InternalError.DataNotParsable)
            {
                Reason = $"{CommunicationObject.TerminalDescriptions}: {reason}."
            };
        }
    }
}
