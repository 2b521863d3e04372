/*
 * Identifies an alarm list's type purely from its byte length, maps extended types to their
 * standard counterparts, and trims, checks or fabricates standard-size lists. GetAlarmListType is
 * the base of the chain: every other method classifies through it, then uses the two lookup tables
 * to pick a counterpart or a size. A null array is classified as Standard, so most methods accept
 * null without throwing. Controller type, and for InteliAFR also a config format number, selects
 * which standard variant a controller expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Common
{
    public static class AlarmListHelper
    {
        /// <summary>
        /// Threshold compared with configFormatTerminal in GetStandardAlarmListSize: at or above
        /// it, InteliAFR gets the 14-bit name index variant.
        /// </summary>
        private const int VersionIgnoringAlarmListFlagInIapplConfigFormat = 7;

        /// <summary>
        /// The keys of this table define what counts as extended, because IsExtended only tests
        /// membership; standard types are absent and map to themselves in GetStandardAlarmListType.
        /// </summary>
        private static readonly Dictionary<AlarmListType, AlarmListType> StandardAlarmListTypes = new Dictionary<AlarmListType, AlarmListType>()
        {
            {AlarmListType.Extended, AlarmListType.Standard },
            {AlarmListType.ExtendedUnified, AlarmListType.StandardUnified },
            {AlarmListType.ExtendedUnifiedWithSource, AlarmListType.StandardUnifiedWithSource },
            {AlarmListType.ExtendedUnifiedWithSourceAnd14BitNameIndex, AlarmListType.StandardUnifiedWithSourceAnd14BitNameIndex },
        };

        /// <summary>
        /// Sizes are the only thing that identifies a type from a byte array, so each of the eight
        /// sizes must be unique.
        /// </summary>
        private static readonly Dictionary<AlarmListType, int> AlarmListSizes = new Dictionary<AlarmListType, int>()
        {
            {AlarmListType.Standard, CommunicationObjectSize.StandardAlarmListSize },
            {AlarmListType.StandardUnified, CommunicationObjectSize.StandardUnifiedAlarmListSize },
            {AlarmListType.StandardUnifiedWithSource, CommunicationObjectSize.StandardUnifiedAlarmListWithSourceSize },
            {AlarmListType.StandardUnifiedWithSourceAnd14BitNameIndex, CommunicationObjectSize.StandardUnifiedAlarmListWithSourceAnd14BitNameIndexSize },
            {AlarmListType.Extended, CommunicationObjectSize.ExtendedAlarmListSize },
            {AlarmListType.ExtendedUnified, CommunicationObjectSize.ExtendedUnifiedAlarmListSize },
            {AlarmListType.ExtendedUnifiedWithSource, CommunicationObjectSize.ExtendedUnifiedAlarmListWithSourceSize },
            {AlarmListType.ExtendedUnifiedWithSourceAnd14BitNameIndex, CommunicationObjectSize.ExtendedUnifiedAlarmListWithSourceAnd14BitNameIndexSize },
        };

        /// <summary>
        /// Reverse lookup from length to type; if two sizes were equal, ToDictionary would throw on
        /// a duplicate key when the class is first used.
        /// </summary>
        private static readonly Dictionary<int, AlarmListType> AlarmListTypes = AlarmListSizes.ToDictionary(s => s.Value, s => s.Key);

        public static AlarmListType GetAlarmListType(byte[] alarmList)
        {
            if (alarmList == null)
            {
                return AlarmListType.Standard; // It is not possible to determine if null array is Extended or not. For safety reasons Standard is returned.
            }

            AlarmListType alarmListType;
            // The length must match one of the eight sizes exactly; any other length, including an
            // empty array, throws unless it happens to equal a listed size.
            if (!AlarmListTypes.TryGetValue(alarmList.Length, out alarmListType))
            {
                throw new InvalidOperationException("Invalid alarm list size.");
            }
            return alarmListType;
        }

        public static AlarmListType GetStandardAlarmListType(byte[] alarmList)
        {
            var alarmListType = GetAlarmListType(alarmList);
            AlarmListType standardAlarmListType;
            // Extended types collapse to their standard partner; types already standard are
            // returned unchanged.
            return StandardAlarmListTypes.TryGetValue(alarmListType, out standardAlarmListType) ? standardAlarmListType : alarmListType;
        }

        public static bool IsExtended(byte[] alarmList)
        {
            // A null array classifies as Standard, which is not a key, so null yields false.
            return StandardAlarmListTypes.ContainsKey(GetAlarmListType(alarmList));
        }

        public static byte[] GetStandardAlarmList(byte[] alarmList)
        {
            // Null also takes this branch, so null is returned as null.
            if (!IsExtended(alarmList))
            {
                return alarmList; // Is in standard size
            }
            // Keeps only the leading bytes, as many as the standard counterpart's size, and drops
            // the rest.
            return alarmList.Take(AlarmListSizes[GetStandardAlarmListType(alarmList)]).ToArray();
        }

        public static byte[] GetStandardAlarmListOrEmpty(byte[] alarmList, AlarmListType alarmListType = AlarmListType.Standard)
        {
            // An extended array whose standard partner equals the requested type passes and is
            // trimmed. For example, an ExtendedUnified array requested as StandardUnified is
            // trimmed, while a Standard array requested as StandardUnified is replaced by an empty
            // list.
            if (alarmList == null || GetStandardAlarmListType(alarmList) != alarmListType)
            {
                return GetStandardEmptyAlarmList(alarmListType);
            }

            return GetStandardAlarmList(alarmList);
        }

        public static byte[] GetStandardEmptyAlarmList(AlarmListType alarmListType)
        {
            return GetStandardEmptyAlarmList(AlarmListSizes[alarmListType]);
        }

        public static byte[] GetStandardEmptyAlarmList(int alarmListSize)
        {
            // Size 0 gives an empty array; a negative size makes Enumerable.Repeat throw
            // ArgumentOutOfRangeException.
            return Enumerable.Repeat((byte)0xFF, alarmListSize).ToArray();
        }

        public static bool IsAlarmListCompatibleWithController(byte[] alarmList, ControllerType controllerType)
        {
            // Classification uses the standard counterpart, so an extended list is compatible
            // wherever its standard partner is. A null list counts as Standard and passes only for
            // controllers in neither group.
            var alarmListType = GetStandardAlarmListType(alarmList);
            if (controllerType == ControllerType.InteliAFR)
            {
                return alarmListType == AlarmListType.StandardUnified || alarmListType == AlarmListType.StandardUnifiedWithSourceAnd14BitNameIndex;
            }

            //following controllers are comatiblle only if alarmlist has source info:
            if (controllerType == ControllerType.RSC || controllerType == ControllerType.LC || controllerType == ControllerType.LT || controllerType == ControllerType.LM || controllerType == ControllerType.LR3 || controllerType == ControllerType.LR4 || controllerType == ControllerType.LR6 || controllerType == ControllerType.LA3 || controllerType == ControllerType.LA4)
            {
                return alarmListType == AlarmListType.StandardUnifiedWithSource;
            }

            return alarmListType == AlarmListType.Standard;
        }

        public static int GetStandardAlarmListSize(ControllerType controllerType, int? configFormatTerminal)
        {
            if (controllerType == ControllerType.InteliAFR)

            {
                // configFormatTerminal is nullable, and a lifted comparison with null is false, so
                // null falls to StandardUnified, as does 6, while 7 or more selects the 14-bit
                // variant.
                if (configFormatTerminal >= VersionIgnoringAlarmListFlagInIapplConfigFormat)
                {
                    return AlarmListSizes[AlarmListType.StandardUnifiedWithSourceAnd14BitNameIndex];
                }
                else
                {
                    return AlarmListSizes[AlarmListType.StandardUnified];
                }
            }

            //following controllers are comatiblle only if alarmlist has source info:
            if (controllerType == ControllerType.RSC || controllerType == ControllerType.LC || controllerType == ControllerType.LT || controllerType == ControllerType.LM || controllerType == ControllerType.LR3 || controllerType == ControllerType.LR4 || controllerType == ControllerType.LR6 || controllerType == ControllerType.LA3 || controllerType == ControllerType.LA4)
            {
                return AlarmListSizes[AlarmListType.StandardUnifiedWithSource];
            }

            // Controller types not named above all expect the plain Standard size.
            return AlarmListSizes[AlarmListType.Standard];
        }

        public static byte GetAlarmListPaddingValue(ControllerType controllerType)
        {
            // Only these two controller types get 255; every other type gets 0.
            if (controllerType == ControllerType.InteliGen || controllerType == ControllerType.MainsMon)
            {
                return 255;
            }
            return 0;
        }
    }
}
