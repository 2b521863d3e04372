/*
 * Maps the byte sizes of alarm list and ECU alarm list objects to their layouts. Every Extended
 * size is its Standard counterpart plus 10: 32/42, 96/106, 112/122 and 128/138.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Controller.Common
{
    public static class CommunicationObjectSize
    {
        public const int StandardAlarmListSize = 32;
        public const int ExtendedAlarmListSize = 42;

        public const int StandardUnifiedAlarmListSize = 96;
        public const int ExtendedUnifiedAlarmListSize = 106;

        public const int StandardUnifiedAlarmListWithSourceSize = 112;
        public const int ExtendedUnifiedAlarmListWithSourceSize = 122;

        public const int StandardUnifiedAlarmListWithSourceAnd14BitNameIndexSize = 128;
        public const int ExtendedUnifiedAlarmListWithSourceAnd14BitNameIndexSize = 138;

        public const int IdentificationChipSize = 68;
        public const int IdentificationChipSizeForIL = 40;

        /// <summary>
        /// Listed in the same order as the Standard members of AlarmListType;
        /// ExtendedAlarmListSizes follows the Extended members the same way.
        /// </summary>
        public static readonly int[] StandardAlarmListSizes = new[]
        {
            StandardAlarmListSize,
            StandardUnifiedAlarmListSize,
            StandardUnifiedAlarmListWithSourceSize,
            StandardUnifiedAlarmListWithSourceAnd14BitNameIndexSize
        };

        public static readonly int[] ExtendedAlarmListSizes = new[]
        {
            ExtendedAlarmListSize,
            ExtendedUnifiedAlarmListSize,
            ExtendedUnifiedAlarmListWithSourceSize,
            ExtendedUnifiedAlarmListWithSourceAnd14BitNameIndexSize
        };

        /// <summary>
        /// MultipleEcu reuses the 128-byte Standard 14-bit name index size. Each size maps back to
        /// one format only while the two values stay distinct.
        /// </summary>
        private static readonly Dictionary<EcuAlarmListFormat, int> ecuAlarmListSizes =
            new Dictionary<EcuAlarmListFormat, int>
            {
                { EcuAlarmListFormat.SingleEcu, 48 },
                { EcuAlarmListFormat.MultipleEcu, StandardUnifiedAlarmListWithSourceAnd14BitNameIndexSize }
            };

        public static EcuAlarmListFormat GetEcuAlarmListFormat(int ecuAlarmListSize)
        {
            // Single throws InvalidOperationException when no entry has this size, e.g. 96; 48
            // returns SingleEcu and 128 returns MultipleEcu.
            return ecuAlarmListSizes.Single(pair => pair.Value == ecuAlarmListSize).Key;
        }

        public static int GetEcuAlarmListSize(EcuAlarmListFormat ecuAlarmListFormat)
        {
            // Throws KeyNotFoundException for a format value that is not in the table.
            return ecuAlarmListSizes[ecuAlarmListFormat];
        }
    }
}
