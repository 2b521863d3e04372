/*
 * Decodes and encodes one alarm-list entry from a controller's binary alarm list, with a separate
 * packed layout for each controller family and a diagnostic-code layout for engine-unit alarms.
 * Load and Save pick a layout from the configuration's controller type and terminal format, and
 * LoadDiagnosticCode and SaveDiagnosticCode take the ECU list format from the caller. Every
 * decoded index is turned into a name through the shared configuration, and the save paths turn
 * names back into indexes with IndexOf. ColorMode is then derived from the decoded flags together
 * with the protection level passed to Load.
 */
using System;
using System.Collections.Generic;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Entities
{
	public class AlarmListRecord
	{
		/// <summary>
		/// Source of every name table, prefix lookup, ECU unit description and controller version
		/// that this record reads or writes.
		/// </summary>
		private readonly IConfigurationTerminal _configuration;

		/// <summary>
		/// Holds the five top bits of the format-7 details word as loaded, so SaveIgsNtFormat7
		/// writes them back unchanged.
		/// </summary>
		private byte _reserve;

		/// <summary>
		/// Only the alarm list's configuration is kept; the record starts empty until one of the
		/// Load methods fills it.
		/// </summary>
		public AlarmListRecord(AlarmList alarmList)
		{
			_configuration = alarmList.Configuration;
		}

		/// <summary>
		/// Maps the record to a display colour class. Engine-unit alarms are checked first, then
		/// protection levels 1 to 3, and for any other level the confirmation and active flags
		/// decide.
		/// </summary>
		public AlarmRecordColorMode ColorMode
		{
			get
			{
				// Engine-unit alarms (any Kind other than FenteVo) get their own colours
				// regardless of protection level; records with no Kind fall through to the
				// protection-level rules.
				DiagnosticCode? kind = Kind;
				if (kind.HasValue)
				{
					kind = Kind;
					DiagnosticCode diagnosticCode = DiagnosticCode.FenteVo;
					// Kind holds a value here, so this is true exactly when Kind is not FenteVo.
					if (!(kind.GetValueOrDefault() == diagnosticCode && kind.HasValue))
					{
						if (!IsActive)
						{
							return AlarmRecordColorMode.InactiveEcu;
						}
						return AlarmRecordColorMode.ActiveEcu;
					}
				}
				switch (ProtectionLevel)
				{
				case 1:
					if (!IsActive)
					{
						return AlarmRecordColorMode.InactiveProtectionLevel1;
					}
					return AlarmRecordColorMode.ActiveProtectionLevel1;
				case 2:
					if (!IsActive)
					{
						return AlarmRecordColorMode.InactiveProtectionLevel2;
					}
					return AlarmRecordColorMode.ActiveProtectionLevel2;
				case 3:
					if (!IsActive)
					{
						return AlarmRecordColorMode.InactiveProtectionLevel3;
					}
					return AlarmRecordColorMode.ActiveProtectionLevel3;
				// Protection level 0, which is Load's default, and any level above 3 land here.
				default:
					if (!IsConfirmed)
					{
						if (!IsActive)
						{
							return AlarmRecordColorMode.InactiveUnconfirmed;
						}
						return AlarmRecordColorMode.ActiveUnconfirmed;
					}
					return AlarmRecordColorMode.Confirmed;
				}
			}
		}

		/// <summary>
		/// Null for FenteVo and Kwp2000 alarms; otherwise the 5 bits at 19..23 of the diagnostic
		/// doubleword.
		/// </summary>
		public byte? FailureModeIdentifier { get; private set; }

		/// <summary>
		/// Taken from the low 16 bits for Waukesha alarms and from the low 19 bits for all other
		/// kinds.
		/// </summary>
		public uint? FaultCode { get; private set; }

		public bool IsActive { get; private set; }

		public bool IsConfirmed { get; private set; }

		public bool IsUsed { get; private set; }

		public DiagnosticCode? Kind { get; private set; }

		public byte? Occurred { get; private set; }

		public IName Prefix { get; private set; }

		/// <summary>
		/// Set only by Load, from its argument. Records filled by LoadDiagnosticCode keep their
		/// previous value, which is 0 on a new record.
		/// </summary>
		public byte ProtectionLevel { get; private set; }

		public IName Reason { get; private set; }

		/// <summary>
		/// Filled only by the IL3 and format-7 layouts; the other layouts leave it null.
		/// </summary>
		public byte? Source { get; private set; }

		/// <summary>
		/// Null when the stored unit byte is 255, meaning no unit is given.
		/// </summary>
		public int? ECUUnitIndex { get; private set; }

		public IName ECUUnitName
		{
			get
			{
				if (!ECUUnitIndex.HasValue)
				{
					return null;
				}
				// Indexes the configured ECU unit descriptions directly, so the stored index must
				// be within that list.
				return _configuration.EcuUnitDescription[ECUUnitIndex.Value].NameDescription;
			}
		}

		/// <summary>
		/// The same record must be saved with the same configuration it was loaded with, because
		/// Save chooses its layout by the same rules. Properties are never reset first, so fields
		/// that a layout does not read keep their earlier values.
		/// </summary>
		public void Load(BinaryReader binaryReader, byte protectionLevel = 0)
		{
			ProtectionLevel = protectionLevel;
			switch (_configuration.ConfigurationVersion.ControllerType)
			{
			case ControllerType.RmInternet:
			case ControllerType.RmInternetMobile:
				LoadIdOrIdMobile(binaryReader);
				break;
			case ControllerType.InteliGenNtc:
			{
				int? configFormatTerminal = _configuration.ConfigurationVersion.ConfigFormatTerminal;
				int firstExtendedFormat = 7;
				// A null terminal format counts as 0, so it takes the six-byte layout. Format 7 or
				// higher reads two doublewords instead.
				if (configFormatTerminal.GetValueOrDefault() >= firstExtendedFormat && configFormatTerminal.HasValue)
				{
					LoadIgsNtFormat7(binaryReader);
				}
				else
				{
					LoadIgsNt(binaryReader);
				}
				break;
			}
			case ControllerType.InteliLiteNg:
			case ControllerType.InteliDcu:
			case ControllerType.InteliPlugDcu:
				LoadIlNt(binaryReader);
				break;
			case ControllerType.InteliSys:
				LoadIsCu(binaryReader);
				break;
			case ControllerType.MainsCompensationControl:
				throw new NotImplementedException();
			case ControllerType.InteliMainsNt:
			case ControllerType.InteliMins:
			case ControllerType.InteliGenNt:
			case ControllerType.InteliGensNt:
			case ControllerType.InteliSys_2G:
			case ControllerType.InteliGenNtc_2G:
			case ControllerType.InteliDrive:
			case ControllerType.InteliMainsNtc_2G:
				LoadIL3(binaryReader);
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Reads a doubleword followed by either a reason byte and a flags byte (SingleEcu, six
		/// bytes) or two words (MultipleEcu, eight bytes). An unused record throws after its header
		/// is read, and the remaining fields are not decoded.
		/// </summary>
		public void LoadDiagnosticCode(BinaryReader binaryReader, EcuAlarmListFormat ecuAlarmListFormat)
		{
			int? LoadECUUnitIndex(ushort source)
			{
				// The unit index sits in the low byte of the source word, and the next three bits
				// hold the Kind.
				byte unitIndex = BitsOperator.GetByte(source, 0, 8);
				if (unitIndex == byte.MaxValue)
				{
					return null;
				}
				return unitIndex;
			}
			uint dw = binaryReader.ReadUInt32();
			switch (ecuAlarmListFormat)
			{
			case EcuAlarmListFormat.SingleEcu:
			{
				byte reasonIndex = binaryReader.ReadByte();
				byte flags = binaryReader.ReadByte();
				IsUsed = BitsOperator.GetBit(flags, 0);
				if (!IsUsed)
				{
					throw new InvalidFormatException("Record is not used");
				}
				IsConfirmed = BitsOperator.GetBit(flags, 1);
				Kind = (DiagnosticCode)BitsOperator.GetByte(flags, 2, 3);
				Reason = EcuAlarmReasonHelper.Load(ecuAlarmListFormat, reasonIndex, _configuration);
				break;
			}
			case EcuAlarmListFormat.MultipleEcu:
			{
				ushort reasonWord = binaryReader.ReadUInt16();
				ushort source = binaryReader.ReadUInt16();
				IsUsed = BitsOperator.GetBit(reasonWord, 14);
				if (!IsUsed)
				{
					throw new InvalidFormatException("Record is not used");
				}
				IsConfirmed = BitsOperator.GetBit(reasonWord, 15);
				ECUUnitIndex = LoadECUUnitIndex(source);
				Kind = (DiagnosticCode)BitsOperator.GetByte(source, 8, 3);
				Reason = EcuAlarmReasonHelper.Load(ecuAlarmListFormat, reasonWord, _configuration);
				break;
			}
			default:
				throw new InvalidOperationException();
			}
			// Example: dw 0x83101234 with a non-Waukesha kind gives FaultCode 0x1234 = 4660,
			// FailureModeIdentifier 2 (bits 19..23), Occurred 3 (bits 24..30) and IsActive true.
			FaultCode = BitsOperator.GetUInt32(dw, 0, Kind == DiagnosticCode.Waukesha ? 16 : 19);
			if (Kind != DiagnosticCode.Kwp2000)
			{
				FailureModeIdentifier = BitsOperator.GetByte(dw, 19, 5);
			}
			Occurred = BitsOperator.GetByte(dw, 24, 7);
			IsActive = BitsOperator.GetBit(dw, 31);
		}

		public void Save(BinaryWriter binaryWriter)
		{
			switch (_configuration.ConfigurationVersion.ControllerType)
			{
			case ControllerType.RmInternet:
			case ControllerType.RmInternetMobile:
				SaveIdOrIdMobile(binaryWriter);
				break;
			case ControllerType.InteliGenNtc:
			{
				int? configFormatTerminal = _configuration.ConfigurationVersion.ConfigFormatTerminal;
				int firstExtendedFormat = 7;
				if (configFormatTerminal.GetValueOrDefault() >= firstExtendedFormat && configFormatTerminal.HasValue)
				{
					SaveIgsNtFormat7(binaryWriter);
				}
				else
				{
					SaveIgsNt(binaryWriter);
				}
				break;
			}
			case ControllerType.InteliLiteNg:
			case ControllerType.InteliDcu:
			case ControllerType.InteliPlugDcu:
				SaveIlNt(binaryWriter);
				break;
			case ControllerType.InteliSys:
				SaveIsCu(binaryWriter);
				break;
			case ControllerType.MainsCompensationControl:
				throw new NotImplementedException();
			case ControllerType.InteliMainsNt:
			case ControllerType.InteliMins:
			case ControllerType.InteliGenNt:
			case ControllerType.InteliGensNt:
			case ControllerType.InteliSys_2G:
			case ControllerType.InteliGenNtc_2G:
			case ControllerType.InteliDrive:
			case ControllerType.InteliMainsNtc_2G:
				SaveIL3(binaryWriter);
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Writes the same fields in the order LoadDiagnosticCode reads them. A null nullable is
		/// written as all ones, which fills its bit field. A null Kind is written as 7.
		/// </summary>
		public void SaveDiagnosticCode(BinaryWriter binaryWriter, EcuAlarmListFormat ecuAlarmListFormat)
		{
			uint dw = 0u;
			dw = BitsOperator.SetBits(dw, FaultCode ?? uint.MaxValue, 0, 19);
			dw = BitsOperator.SetBits(dw, (uint)(FailureModeIdentifier ?? 255), 19, 5);
			dw = BitsOperator.SetBits(dw, (uint)(Occurred ?? 255), 24, 7);
			dw = BitsOperator.SetBit(dw, IsActive, 31);
			binaryWriter.Write(dw);
			switch (ecuAlarmListFormat)
			{
			case EcuAlarmListFormat.SingleEcu:
			{
				// Reason index 255 marks a missing or unknown reason in the one-byte form.
				byte reasonIndex = (byte)EcuAlarmReasonHelper.Save(ecuAlarmListFormat, this);
				binaryWriter.Write(reasonIndex);
				byte flags = 0;
				flags = BitsOperator.SetBit(flags, IsUsed, 0);
				flags = BitsOperator.SetBit(flags, IsConfirmed, 1);
				flags = BitsOperator.SetBits(flags, (byte)(Kind.HasValue ? (int)Kind.Value : 7), 2, 3);
				binaryWriter.Write(flags);
				break;
			}
			case EcuAlarmListFormat.MultipleEcu:
			{
				// The helper returns the 14-bit reason index, and bits 14 and 15 are then set for
				// IsUsed and IsConfirmed.
				ushort reasonWord = EcuAlarmReasonHelper.Save(ecuAlarmListFormat, this);
				reasonWord = BitsOperator.SetBit(reasonWord, IsUsed, 14);
				reasonWord = BitsOperator.SetBit(reasonWord, IsConfirmed, 15);
				binaryWriter.Write(reasonWord);
				ushort unitWord = 0;
				unitWord = BitsOperator.SetBits(unitWord, (ushort)(ECUUnitIndex ?? 255), 0, 8);
				unitWord = BitsOperator.SetBits(unitWord, (ushort)(Kind.HasValue ? (int)Kind.Value : 7), 8, 3);
				binaryWriter.Write(unitWord);
				break;
			}
			default:
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Reads one 16-bit word: reason index in bits 0..10, active in bit 11, confirmed in bit 12
		/// and prefix index in bits 13..15. 0xFFFF marks an empty slot.
		/// </summary>
		private void LoadIdOrIdMobile(BinaryReader binaryReader)
		{
			ushort word = binaryReader.ReadUInt16();
			IsUsed = word != ushort.MaxValue;
			if (IsUsed)
			{
				byte prefixIndex = BitsOperator.GetByte(word, 13, 3);
				Prefix = _configuration.GetPrefixName(prefixIndex);
				IsActive = BitsOperator.GetBit(word, 11);
				IsConfirmed = BitsOperator.GetBit(word, 12);
				ushort reasonIndex = BitsOperator.GetUInt16(word, 0, 11);
				Reason = _configuration.CommonNamesDescription[reasonIndex];
			}
		}

		/// <summary>
		/// Fills FaultCode, Occurred, Prefix, FailureModeIdentifier and Reason from the doubleword.
		/// Kind must already be set, because it selects both the fault-code width and the name
		/// tables used.
		/// </summary>
		private void LoadCommonPart(uint dw, ushort reasonIdx, bool useHistoryPrefixNamesCategory = false, NamesCategory alarmReasonNamesCategory = NamesCategory.DigitalAlarms)
		{
			FaultCode = BitsOperator.GetUInt32(dw, 0, Kind == DiagnosticCode.Waukesha ? 16 : 19);
			// Bits 19..23 hold the prefix index for FenteVo alarms and the failure mode identifier
			// for engine-unit alarms; the meaning follows Kind.
			byte prefixOrFailureMode = BitsOperator.GetByte(dw, 19, 5);
			Occurred = BitsOperator.GetByte(dw, 24, 7);
			try
			{
				if (Kind == DiagnosticCode.FenteVo)
				{
					try
					{
						// The IL3 layout looks prefixes up in the history-prefix table, and the
						// other layouts use the configuration's prefix lookup. A failed lookup
						// leaves Prefix null without stopping the load.
						Prefix = (useHistoryPrefixNamesCategory ? _configuration.AllNamesCategories[NamesCategory.AlarmsInHistoryPrefixes][prefixOrFailureMode] : _configuration.GetPrefixName(prefixOrFailureMode));
					}
					catch (Exception)
					{
						Prefix = null;
					}
					FailureModeIdentifier = null;
					Reason = _configuration.AllNamesCategories[alarmReasonNamesCategory][reasonIdx];
				}
				else
				{
					// Engine-unit alarms carry no stored prefix and show the fixed Alarm name
					// instead.
					Prefix = _configuration.GetFixedName(FixedName.Alarm);
					FailureModeIdentifier = ((Kind == DiagnosticCode.Kwp2000) ? ((byte?)null) : new byte?(prefixOrFailureMode));
					Reason = _configuration.AllNamesCategories[NamesCategory.Ecu][reasonIdx];
				}
			}
			catch (Exception)
			{
				// A reason index outside its table yields a null Reason instead of failing the
				// whole load.
				Reason = null;
			}
		}

		private void LoadIgsNt(BinaryReader binaryReader)
		{
			uint dw = binaryReader.ReadUInt32();
			ushort word = binaryReader.ReadUInt16();
			// A record needs bit 31 of the doubleword set, and a slot filled entirely with ones
			// counts as empty. SaveIgsNt writes zeros for an unused record, and a zero word has
			// bit 31 clear.
			IsUsed = (BitsOperator.GetBit(dw, 31) && (dw != uint.MaxValue || word != 65535));
			if (IsUsed)
			{
				Kind = (DiagnosticCode)BitsOperator.GetByte(word, 0, 3);
				ushort reasonIdx = BitsOperator.GetUInt16(word, 3, 11);
				IsActive = BitsOperator.GetBit(word, 14);
				IsConfirmed = BitsOperator.GetBit(word, 15);
				LoadCommonPart(dw, reasonIdx);
			}
		}

		/// <summary>
		/// Same as the six-byte layout, but the second part is a doubleword: Kind in bits 0..2, a
		/// 14-bit reason index in bits 3..16, flags in 17 and 18, and Source in 19..26.
		/// </summary>
		private void LoadIgsNtFormat7(BinaryReader binaryReader)
		{
			uint dw = binaryReader.ReadUInt32();
			uint details = binaryReader.ReadUInt32();
			IsUsed = (BitsOperator.GetBit(dw, 31) && (dw != uint.MaxValue || details != uint.MaxValue));
			if (IsUsed)
			{
				Kind = (DiagnosticCode)BitsOperator.GetByte(details, 0, 3);
				ushort reasonIdx = BitsOperator.GetUInt16(details, 3, 14);
				IsActive = BitsOperator.GetBit(details, 17);
				IsConfirmed = BitsOperator.GetBit(details, 18);
				Source = BitsOperator.GetByte(details, 19, 8);
				_reserve = BitsOperator.GetByte(details, 27, 5);
				LoadCommonPart(dw, reasonIdx);
			}
		}

		private void LoadIlNt(BinaryReader binaryReader)
		{
			ushort word = binaryReader.ReadUInt16();
			// Only the exact value 0xF000 marks an unused slot. The reason index here is 10 bits
			// wide.
			IsUsed = (word != 61440);
			if (IsUsed)
			{
				ushort reasonIndex = BitsOperator.GetUInt16(word, 0, 10);
				Reason = _configuration.CommonNamesDescription[reasonIndex];
				IsActive = BitsOperator.GetBit(word, 11);
				IsConfirmed = BitsOperator.GetBit(word, 12);
				byte prefixIndex = BitsOperator.GetByte(word, 13, 3);
				Prefix = _configuration.GetPrefixName(prefixIndex);
			}
		}

		private void LoadIsCu(BinaryReader binaryReader)
		{
			ushort word = binaryReader.ReadUInt16();
			IsUsed = (word != 61440);
			if (IsUsed)
			{
				ushort reasonIndex = BitsOperator.GetUInt16(word, 0, 10);
				Reason = _configuration.CommonNamesDescription[reasonIndex];
				bool isActive = BitsOperator.GetBit(word, 11);
				IsActive = isActive;
				// This layout has a single flag bit, so an active alarm counts as confirmed and an
				// inactive one as unconfirmed.
				IsConfirmed = isActive;
				byte prefixIndex = BitsOperator.GetByte(word, 13, 3);
				Prefix = _configuration.GetPrefixName(prefixIndex);
			}
		}

		/// <summary>
		/// Reads seven bytes: the common doubleword, the Kind/reason/flags word and a source byte.
		/// Reasons come from the alarm-reason table and prefixes from the history-prefix table.
		/// </summary>
		private void LoadIL3(BinaryReader binaryReader)
		{
			uint dw;
			ushort word;
			try
			{
				dw = binaryReader.ReadUInt32();
				word = binaryReader.ReadUInt16();
				Source = binaryReader.ReadByte();
			}
			catch (ArgumentException)
			{
				IsUsed = false;
				return;
			}
			// SaveIL3 writes seven all-ones bytes for an unused record. Those bytes have bit 31
			// set but match every all-ones test, so they load as unused.
			IsUsed = (BitsOperator.GetBit(dw, 31) && (dw != uint.MaxValue || word != 65535 || Source != 255));
			if (IsUsed)
			{
				Kind = (DiagnosticCode)BitsOperator.GetByte(word, 0, 3);
				ushort reasonIdx = BitsOperator.GetUInt16(word, 3, 11);
				IsActive = BitsOperator.GetBit(word, 14);
				IsConfirmed = BitsOperator.GetBit(word, 15);
				LoadCommonPart(dw, reasonIdx, true, NamesCategory.AlarmReasons);
			}
		}

		/// <summary>
		/// Only IsActive is written, at bit 11. LoadIsCu reads that bit back into both IsActive and
		/// IsConfirmed.
		/// </summary>
		private void SaveIsCu(BinaryWriter binaryWriter)
		{
			ushort value = 0;
			if (IsUsed)
			{
				ushort reasonIndex = (ushort)_configuration.AllNamesCategories[NamesCategory.DigitalAlarms].IndexOf(Reason);
				// A prefix that is not found is written as index 0.
				byte prefixIndex = (byte)(_configuration.GetPrefixIndex(Prefix) ?? 0);
				value = BitsOperator.SetBits(value, reasonIndex, 0, 10);
				value = BitsOperator.SetBit(value, IsActive, 11);
				value = BitsOperator.SetBits(value, (ushort)prefixIndex, 13, 3);
			}
			else
			{
				// The unused marker written here is 0xF000, which LoadIsCu treats as empty.
				value = 61440;
			}
			binaryWriter.Write(value);
		}

		/// <summary>
		/// Mirrors LoadIdOrIdMobile bit for bit, and writes 0xFFFF for an empty slot.
		/// </summary>
		private void SaveIdOrIdMobile(BinaryWriter binaryWriter)
		{
			ushort value = 0;
			if (IsUsed)
			{
				ushort reasonIndex = (ushort)_configuration.AllNamesCategories[NamesCategory.DigitalAlarms].IndexOf(Reason);
				byte prefixIndex = (byte)(_configuration.GetPrefixIndex(Prefix) ?? 0);
				value = BitsOperator.SetBits(value, reasonIndex, 0, 11);
				value = BitsOperator.SetBit(value, IsActive, 11);
				value = BitsOperator.SetBit(value, IsConfirmed, 12);
				value = BitsOperator.SetBits(value, (ushort)prefixIndex, 13, 3);
			}
			else
			{
				value = ushort.MaxValue;
			}
			binaryWriter.Write(value);
		}

		/// <summary>
		/// Builds the doubleword shared by the IGS-NT and IL3 layouts. reasonIdx is null when
		/// Reason is null or not in the table chosen by Kind, and callers then write it as all
		/// ones.
		/// </summary>
		private void SaveCommonPart(out uint dw, out ushort? reasonIdx, bool useHistoryPrefixNamesCategory = false, NamesCategory alarmReasonNamesCategory = NamesCategory.DigitalAlarms)
		{
			dw = 0u;
			reasonIdx = null;
			if (Reason != null)
			{
				NamesCategory category = (Kind == DiagnosticCode.FenteVo) ? alarmReasonNamesCategory : NamesCategory.Ecu;
				int index = _configuration.AllNamesCategories[category].IndexOf(Reason);
				if (index > -1)
				{
					reasonIdx = (ushort)index;
				}
			}
			// For FenteVo alarms bits 19..23 get the prefix index, and for engine-unit alarms they
			// get FailureModeIdentifier. Any null becomes 0.
			byte prefixOrFailureMode = (byte)(((Kind == DiagnosticCode.FenteVo) ? (useHistoryPrefixNamesCategory ? _configuration.AllNamesCategories[NamesCategory.AlarmsInHistoryPrefixes].IndexOf(Prefix) : _configuration.GetPrefixIndex(Prefix)) : FailureModeIdentifier) ?? 0);
			dw = BitsOperator.SetBits(dw, FaultCode ?? uint.MaxValue, 0, 19);
			dw = BitsOperator.SetBits(dw, (uint)prefixOrFailureMode, 19, 5);
			dw = BitsOperator.SetBits(dw, (uint)(Occurred ?? 255), 24, 7);
			// Bit 31 is the flag the loaders test first. Callers reach this method only for used
			// records, so it is always set here.
			dw = BitsOperator.SetBit(dw, IsUsed, 31);
		}

		/// <summary>
		/// Writes six bytes in the same order LoadIgsNt reads them. An unused record is written as
		/// zeros.
		/// </summary>
		private void SaveIgsNt(BinaryWriter binaryWriter)
		{
			uint dw;
			ushort value = 0;
			if (IsUsed)
			{
				ushort? reasonIdx;
				SaveCommonPart(out dw, out reasonIdx);
				value = BitsOperator.SetBits(value, (ushort)(Kind.HasValue ? (int)Kind.Value : 7), 0, 3);
				value = BitsOperator.SetBits(value, reasonIdx ?? ushort.MaxValue, 3, 11);
				value = BitsOperator.SetBit(value, IsActive, 14);
				value = BitsOperator.SetBit(value, IsConfirmed, 15);
			}
			else
			{
				dw = 0u;
				value = 0;
			}
			binaryWriter.Write(dw);
			binaryWriter.Write(value);
		}

		/// <summary>
		/// Writes eight bytes. The second doubleword mirrors the fields LoadIgsNtFormat7 reads,
		/// with a null Source written as 0 and the loaded reserve bits written back.
		/// </summary>
		private void SaveIgsNtFormat7(BinaryWriter binaryWriter)
		{
			uint dw;
			uint value = 0u;
			if (IsUsed)
			{
				ushort? reasonIdx;
				SaveCommonPart(out dw, out reasonIdx);
				value = BitsOperator.SetBits(value, (uint)(Kind.HasValue ? (int)Kind.Value : 7), 0, 3);
				value = BitsOperator.SetBits(value, (uint)(reasonIdx ?? ushort.MaxValue), 3, 14);
				value = BitsOperator.SetBit(value, IsActive, 17);
				value = BitsOperator.SetBit(value, IsConfirmed, 18);
				value = BitsOperator.SetBits(value, (uint)(Source ?? 0), 19, 8);
				value = BitsOperator.SetBits(value, (uint)_reserve, 27, 5);
			}
			else
			{
				dw = 0u;
				value = 0u;
			}
			binaryWriter.Write(dw);
			binaryWriter.Write(value);
		}

		/// <summary>
		/// Same bit positions as LoadIlNt: a 10-bit reason, active in bit 11, confirmed in bit 12
		/// and prefix in bits 13..15.
		/// </summary>
		private void SaveIlNt(BinaryWriter binaryWriter)
		{
			ushort value = 0;
			if (IsUsed)
			{
				ushort reasonIndex = (ushort)_configuration.AllNamesCategories[NamesCategory.DigitalAlarms].IndexOf(Reason);
				byte prefixIndex = (byte)(_configuration.GetPrefixIndex(Prefix) ?? 0);
				value = BitsOperator.SetBits(value, reasonIndex, 0, 10);
				value = BitsOperator.SetBit(value, IsActive, 11);
				value = BitsOperator.SetBit(value, IsConfirmed, 12);
				value = BitsOperator.SetBits(value, (ushort)prefixIndex, 13, 3);
			}
			else
			{
				// The unused marker written here is 0xF000, which LoadIlNt treats as empty.
				value = 61440;
			}
			binaryWriter.Write(value);
		}

		/// <summary>
		/// Writes the seven bytes LoadIL3 reads, in the same order. A null Source is written as 0.
		/// </summary>
		private void SaveIL3(BinaryWriter binaryWriter)
		{
			if (!IsUsed)
			{
				binaryWriter.Write(uint.MaxValue);
				binaryWriter.Write(ushort.MaxValue);
				binaryWriter.Write((byte)255);
				return;
			}
			SaveCommonPart(out uint dw, out ushort? reasonIdx, true, NamesCategory.AlarmReasons);
			binaryWriter.Write(dw);
			ushort value = 0;
			value = BitsOperator.SetBits(value, (ushort)(Kind.HasValue ? (int)Kind.Value : 7), 0, 3);
			value = BitsOperator.SetBits(value, reasonIdx ?? ushort.MaxValue, 3, 11);
			value = BitsOperator.SetBit(value, IsActive, 14);
			value = BitsOperator.SetBit(value, IsConfirmed, 15);
			binaryWriter.Write(value);
			binaryWriter.Write(Source ?? (byte)0);
		}

		/// <summary>
		/// Converts ECU reason names to and from their indexes in the Ecu name table, with a
		/// separate "no reason" value for each list format.
		/// </summary>
		private static class EcuAlarmReasonHelper
		{
			private const int lengthInMultipleEcuFormat = 14;

			/// <summary>
			/// 16383 is the largest value that fits in 14 bits, so an all-ones reason field loads
			/// as no reason.
			/// </summary>
			private static readonly ushort invalidValueInMultipleEcuFormat = 16383;

			internal static IName Load(EcuAlarmListFormat format, ushort source, IConfigurationTerminal configuration)
			{
				switch (format)
				{
				case EcuAlarmListFormat.SingleEcu:
					return Load(source, 255, configuration);
				case EcuAlarmListFormat.MultipleEcu:
					// Only the low 14 bits are the index. Bits 14 and 15 of the same word hold the
					// used and confirmed flags, which the caller reads separately.
					return Load(BitsOperator.GetUInt16(source, 0, lengthInMultipleEcuFormat), invalidValueInMultipleEcuFormat, configuration);
				default:
					throw new ArgumentOutOfRangeException("format");
				}
			}

			internal static ushort Save(EcuAlarmListFormat format, AlarmListRecord record)
			{
				switch (format)
				{
				case EcuAlarmListFormat.SingleEcu:
					return (byte)FindIndex(record, 255);
				case EcuAlarmListFormat.MultipleEcu:
				{
					ushort index = (ushort)FindIndex(record, invalidValueInMultipleEcuFormat);
					// The flag bits are left clear here so SaveDiagnosticCode can set them
					// afterwards.
					return BitsOperator.SetBits((ushort)0, index, 0, lengthInMultipleEcuFormat);
				}
				default:
					throw new ArgumentOutOfRangeException("format");
				}
			}

			private static IName Load(int index, int invalidValue, IConfigurationTerminal configuration)
			{
				if (index == invalidValue)
				{
					return null;
				}
				return configuration.AllNamesCategories[NamesCategory.Ecu][index];
			}

			/// <summary>
			/// Returns the reason's position in the Ecu table, or invalidValue when Reason is null
			/// or not found, so the loader reads it back as a null Reason.
			/// </summary>
			private static int FindIndex(AlarmListRecord record, int invalidValue)
			{
				if (record.Reason != null)
				{
					int index = record._configuration.AllNamesCategories[NamesCategory.Ecu].IndexOf(record.Reason);
					if (index > -1)
					{
						return index;
					}
				}
				return invalidValue;
			}
		}
	}
}
