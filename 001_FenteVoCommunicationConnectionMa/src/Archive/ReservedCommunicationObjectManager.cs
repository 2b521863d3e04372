/*
 * Builds the byte values of reserved communication objects from the data held in the
 * ConnectionArchive passed to the constructor. Find calls FindInternal. FindInternal first gives
 * objects that the lazily created history manager recognizes to that manager. Otherwise it tests
 * the object against a chain of cases, and returns null when none produces bytes, which makes Find
 * return null too. Block objects for values, states and parameters are assembled by three helpers
 * that copy each stored item to its configured offset in a zero-filled buffer. Process and
 * ClearHistory only forward to the history manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;
using FenteVo.Communication.Core;

namespace FenteVo.Communication.ConnectionManager.Archive
{
	/// <summary>
	/// Answers reserved-object reads and history writes for one archive, which supplies the
	/// configuration, stored values, setpoints and identification data.
	/// </summary>
	internal class ReservedCommunicationObjectManager
	{
		private readonly ConnectionArchive _archive;
		/// <summary>
		/// Cached by the ControllerDescription property after the first successful lookup; it stays
		/// null while no match exists, so each later access retries the lookup.
		/// </summary>
		private ControllerDescription _controllerDescription;
		/// <summary>
		/// Lazy so the history manager is created only when first needed; ClearHistory relies on
		/// IsValueCreated to avoid creating it.
		/// </summary>
		private readonly Lazy<ArchiveHistoryCommunicationObjectManager> _historyObjectManager;

		private IConfigurationTerminal Configuration => _archive.Configuration;

		private ControllerDescription ControllerDescription
		{
			get
			{
				if (_controllerDescription == null)
				{
					// Takes the first database description whose ControllerType equals the
					// archive's Controller value. When none matches it throws, so the
					// CommunicationState, firmware identification and ControllerType cases can
					// throw ConnectionException.
					_controllerDescription = DatabaseFacade.GetControllerDescriptions().FirstOrDefault(c => c.ControllerType == (ControllerType)_archive.Controller);
					if (_controllerDescription == null)
					{
						throw new ConnectionException(InternalError.FailReadInterfaceComObjsFromDB);
					}
				}

				return _controllerDescription;
			}
		}

		public ReservedCommunicationObjectManager(ConnectionArchive parent)
		{
			_archive = parent;
			_historyObjectManager = new Lazy<ArchiveHistoryCommunicationObjectManager>(() => new ArchiveHistoryCommunicationObjectManager(_archive));
		}

		public CommunicationObjectData Find(CommunicationObject communicationObject)
		{
			var valueBytes = FindInternal(communicationObject);
			if (valueBytes != null)
			{
				return new CommunicationObjectData(communicationObject, valueBytes);
			}

			return null;
		}

		private byte[] FindInternal(CommunicationObject communicationObject)
		{
			// Checked before every other case, so any object the history manager can find is
			// always answered by it, even if a case below also names it.
			if (_historyObjectManager.Value.CanBeFound(communicationObject))
			{
				return _historyObjectManager.Value.Find(communicationObject);
			}

			if (communicationObject == CommunicationObject.SerialNumber)
			{
				// A missing serial number is reported as 0, encoded as four bytes of a uint in the
				// platform's byte order.
				return BitConverter.GetBytes((uint)(_archive.SerialNumber ?? 0));
			}

			if (communicationObject == CommunicationObject.ConfigurationTable)
			{
				// Enumerable.ToArray returns a new array, so callers cannot modify the archive's
				// own table through the result.
				return _archive.ConfigurationTable.ToArray();
			}

			if (communicationObject == CommunicationObject.ConfigurationTableLength)
			{
				return BitConverter.GetBytes((uint)_archive.ConfigurationTable.Length);
			}

			if (communicationObject == CommunicationObject.AlarmList)
			{
				return AlarmListHelper.GetStandardAlarmList(_archive.AlarmList);
			}

			if (communicationObject == CommunicationObject.AlarmListExtended)
			{
				// A non-extended alarm list yields null rather than the standard list.
				if (!AlarmListHelper.IsExtended(_archive.AlarmList))
				{
					return null;
				}

				return _archive.AlarmList;
			}

			if (communicationObject == CommunicationObject.DiagnosticCodes)
			{
				// With no diagnostic codes stored, control falls through the remaining checks,
				// none of which match this object, to the final null.
				if (_archive.DiagnosticCodes != null)
				{
					return _archive.DiagnosticCodes;
				}
			}

			if (communicationObject == CommunicationObject.ControllerIdentificationString)
			{
				// The buffer has the fixed LongString length; the ASCII identification string
				// fills its start and the rest stays zero. A string longer than the buffer makes
				// Encoding.GetBytes throw.
				var resultValue = new byte[DataTypeDescription.DataTypeLength(DataTypeIdentifier.LongString)];
				Encoding.ASCII.GetBytes(_archive.IdString, 0, _archive.IdString.Length, resultValue, 0);
				return resultValue;
			}

			if (communicationObject == CommunicationObject.IdentificationChip)
			{
				if (_archive.IdentificationChip != null)
				{
					return _archive.IdentificationChip;
				}
			}

			if (communicationObject == CommunicationObject.ValueStatesAll)
			{
				return GetValueStates(Configuration, null);
			}

			if (communicationObject == CommunicationObject.ValueStatesCategoryI)
			{
				return GetValueStates(Configuration, ValueCategory.First);
			}

			if (communicationObject == CommunicationObject.ValueStatesCategoryII)
			{
				return GetValueStates(Configuration, ValueCategory.Second);
			}

			if (communicationObject == CommunicationObject.ValueStatesCategoryIII)
			{
				return GetValueStates(Configuration, ValueCategory.Third);
			}

			if (communicationObject == CommunicationObject.ValueStatesAndDataAll)
			{
				return GetValueDataAndStates(Configuration, null);
			}

			if (communicationObject == CommunicationObject.ValueStatesAndDataCategoryI)
			{
				return GetValueDataAndStates(Configuration, ValueCategory.First);
			}

			if (communicationObject == CommunicationObject.ValueStatesAndDataCategoryII)
			{
				return GetValueDataAndStates(Configuration, ValueCategory.Second);
			}

			if (communicationObject == CommunicationObject.ValueStatesAndDataCategoryIII)
			{
				return GetValueDataAndStates(Configuration, ValueCategory.Third);
			}

			if (communicationObject == CommunicationObject.ValueDataCategoryOT)
			{
				return GetValueDataAndStates(Configuration, ValueCategory.OneTime);
			}

			if (communicationObject == CommunicationObject.ParametersAll)
			{
				return GetSetpointData(Configuration, null);
			}

			if (communicationObject == CommunicationObject.ParametersP)
			{
				return GetSetpointData(Configuration, ParameterCategory.P);
			}

			if (communicationObject == CommunicationObject.ParametersR)
			{
				return GetSetpointData(Configuration, ParameterCategory.R);
			}

			if (communicationObject == CommunicationObject.ConnectedPeripheryList)
			{
				// A list shorter than two bytes is replaced by two zero bytes.
				if (_archive.ConnectedModules.Length < 2)
				{
					return new byte[2];
				}

				return _archive.ConnectedModules;
			}

			// The configuration format is read from the table only for objects that reach this
			// point. It decides which of the two CRC objects can be answered.
			int? configTableFormat;
			using (var reader = new FenteVo.Cooperation.IO.BinaryReader(new MemoryStream(_archive.ConfigurationTable), true))
			{
				configTableFormat = ConfigurationTableLoader.GetConfigFormatTerminal(reader);
			}

			// The CRC32 and CRC16 cases use the same predicate, negated for CRC16, so only one of
			// them can succeed. For example, when 32-bit CRC is supported, a CRC16 request falls
			// through to null.
			if (communicationObject == CommunicationObject.ConfigurationTableCrc32 &&
				ConfigurationTableLoader.IsSupportedCrc32Bit(_archive.Controller, configTableFormat))
			{
				return _archive.ConfigurationTable.Take(4).ToArray();
			}

			if (communicationObject == CommunicationObject.ConfigurationTableCrc16 &&
				!ConfigurationTableLoader.IsSupportedCrc32Bit(_archive.Controller, configTableFormat))
			{
				return _archive.ConfigurationTable.Take(2).ToArray();
			}

			if (communicationObject == CommunicationObject.CommunicationState)
			{
				var communicationState = new CommunicationState();
				// Without a communication state identification in the description, the state is
				// saved with its default ControllerId.
				if (ControllerDescription.CommunicationStateIdentification != null)
				{
					communicationState.ControllerId = (uint)ControllerDescription.CommunicationStateIdentification;
				}

				return BitConverter.GetBytes(communicationState.Save());
			}

			if (communicationObject == CommunicationObject.ControllerFirmwareIdentificaton)
			{
				// Answered only when exactly one database description matches the controller type;
				// with none or with duplicates the object falls through to null.
				if (DatabaseFacade.GetControllerDescriptions().Count(c => c.ControllerType == (ControllerType)_archive.Controller) == 1)
				{
					return new byte[] { (byte)ControllerDescription.ControllerType };
				}
			}

			if (communicationObject == CommunicationObject.ControllerState)
			{
				var controllerState = new ControllerState();
				// A newly constructed ControllerState is saved, so the archive always reports that
				// object's default state.
				return BitConverter.GetBytes(controllerState.Save());
			}

			if (communicationObject == CommunicationObject.ControllerType)
			{
				if (ControllerDescription.ControllerTypeValue != null)
				{
					return BitConverter.GetBytes(ControllerDescription.ControllerTypeValue.Value);
				}
			}

			if (communicationObject == CommunicationObject.SubstituteSwitches)
			{
				// Every parameter description is cast to ISubstitutableParameterDescription, so a
				// description that does not implement it makes the cast throw. The set holds the
				// distinct substitute switch numbers in use.
				var switches = new HashSet<int>(Configuration.ParametersDescription
					.Where(p => ((ISubstitutableParameterDescription)p).SubstSwitchNumber.HasValue)
					.Select(p => ((ISubstitutableParameterDescription)p).SubstSwitchNumber.Value)
					.Distinct());

				ushort resultValue = 0;

				// Switch numbers 0 to 3 are passed as bit positions 4 to 7. For example, switch 2
				// is passed as position 6. Other switch numbers are ignored.
				for (int i = 0; i < 4; i++)
				{
					resultValue = BitsOperator.SetBit(resultValue, switches.Contains(i), 4 + i);
				}

				return BitConverter.GetBytes(resultValue);
			}

			if (communicationObject == CommunicationObject.AllowProgramming)
			{
				// Always reported as allowed, the ushort 1.
				return BitConverter.GetBytes((ushort)1);
			}

			if (communicationObject == CommunicationObject.FenteVoStandardProduct)
			{
				// One byte of 1 only for restricted controllers; otherwise the object falls
				// through to null.
				if (DatabaseFacade.IsRestricted(_archive.Controller))
				{
					return new byte[] { 1 };
				}
			}
			
			return null;
		}

		/// <summary>
		/// Objects the history manager cannot process are silently ignored. Reading Value here
		/// creates the manager if needed.
		/// </summary>
		public void Process(CommunicationObjectData communicationObjectData)
		{
			if (_historyObjectManager.Value.CanBeProcessed(communicationObjectData.CommunicationObject))
			{
				_historyObjectManager.Value.Process(communicationObjectData);
			}
		}

		/// <summary>
		/// Fills a zero buffer of the selection's StateLength with each stored value's states at
		/// its state index. A null configuration returns null, unlike the other two builders, which
		/// throw.
		/// </summary>
		private byte[] GetValueStates(IConfigurationTerminal configuration, ValueCategory? category)
		{

			if (configuration != null)
			{
				var valueDescriptions = category != null
					? configuration.ValuesDescription.GetValuesByCategory(category.Value)
					: configuration.ValuesDescription.GetValuesByCategories(ValueCategory.First, ValueCategory.Second, ValueCategory.Third);

				byte[] resultValue = new byte[valueDescriptions.StateLength];

				foreach (IValueDescription valueDescription in valueDescriptions)
				{
					var valueData = _archive.ValuesData.Find((CommunicationObject)valueDescription.Number);
					if (valueData != null)
					{
						if (valueData.StateStorage != null)
						{
							// States are copied only when non-empty and no longer than the
							// description's StateLength. A value with no index contributes
							// nothing, and its slot stays zero.
							if (valueData.StateStorage.Length != 0 && valueData.StateStorage.Length <= valueDescription.StateLength)
							{
								int? index = category != null
										? valueDescription.GetDataIndex(CommunicationObjectDataIndexType.StateIndexInCategory)
										: valueDescription.GetDataIndex(CommunicationObjectDataIndexType.StateIndex);

								var lenght = index != null ? valueData.StateStorage.Length : 0;
								for (int i = 0; i < lenght; i++)
								{
									resultValue[index.Value + i] = valueData.StateStorage[i];
								}
							}
						}
					}
				}

				return resultValue;
			}

			return null;
		}

		private byte[] GetValueDataAndStates(IConfigurationTerminal configuration, ValueCategory? category)
		{

			// An archive without configuration or without any stored values cannot supply these
			// objects, so this reports the object as not existing.
			if (configuration == null || _archive.ValuesData.Count == 0)
			{
				throw new ConnectionException { ControllerError = ControllerError.ArchiveNotFoundCommObjectNotExisting };
			}

			var valueDescriptions = category != null
					? configuration.ValuesDescription.GetValuesByCategory(category.Value)
					: configuration.ValuesDescription.GetValuesByCategories(ValueCategory.First, ValueCategory.Second, ValueCategory.Third);

			// The data of all values comes first, then all states. For example, with DataLength
			// 10, a state with index 3 is written at offset 13.
			byte[] resultValue = new byte[valueDescriptions.DataLength + valueDescriptions.StateLength];
			foreach (IValueDescription valueDescription in valueDescriptions)
			{
				var valueData = _archive.ValuesData.Find((CommunicationObject)valueDescription.Number);

				if (valueData != null)
				{
					if (valueData.Storage != null)
					{
						// Data is copied only when its stored length exactly matches the
						// description. What is copied is the archive's unit-converted form, not
						// the raw storage.
						if (valueData.Storage.Length == valueDescription.DataLength)
						{
							int? index = category != null
									? valueDescription.GetDataIndex(CommunicationObjectDataIndexType.DataIndexInCategory)
									: valueDescription.GetDataIndex(CommunicationObjectDataIndexType.DataIndex);
							if (index != null)
							{
								Buffer.BlockCopy(_archive.GetDataWithConvertedUnit(valueData), 0, resultValue, index.Value, valueDescription.DataLength);
							}
						}
					}
					// One-time values carry no states, so their state area is left zeroed even
					// though the buffer reserves StateLength bytes.
					if (category != ValueCategory.OneTime)
					{
						if (valueData.StateStorage != null)
						{
							if (valueData.StateStorage.Length == valueDescription.StateLength)
							{
								var index = category != null
									? valueDescription.GetDataIndex(CommunicationObjectDataIndexType.StateIndexInCategory)
									: valueDescription.GetDataIndex(CommunicationObjectDataIndexType.StateIndex);

								if (index != null)
								{
									Buffer.BlockCopy(valueData.StateStorage, 0, resultValue, valueDescriptions.DataLength + index.Value, valueDescription.StateLength);
								}
							}
						}
					}
				}
			}

			return resultValue;
		}

		/// <summary>
		/// Parameters have only data, no states. A null category takes every parameter description
		/// with whole-table data indices, and a missing index or a length mismatch leaves that slot
		/// zero.
		/// </summary>
		private byte[] GetSetpointData(IConfigurationTerminal configuration, ParameterCategory? category)
		{
			if (configuration == null || _archive.SetpointsData.Count == 0)
			{
				throw new ConnectionException { ControllerError = ControllerError.ArchiveNotFoundCommObjectNotExisting };
			}

			var parameterDescriptions = category != null ?
				configuration.ParametersDescription.GetParametersByCategory(category.Value) :
				configuration.ParametersDescription;

			byte[] resultValue = new byte[parameterDescriptions.DataLength];

			foreach (IParameterDescription parameterDescription in parameterDescriptions)
			{
				var parameterData = _archive.SetpointsData.Find((CommunicationObject)parameterDescription.Number);
				if (parameterData != null)
				{
					if (parameterData.Storage != null)
					{
						if (parameterData.Storage.Length == parameterDescription.DataLength)
						{
							var index = category != null
								? parameterDescription.GetDataIndex(CommunicationObjectDataIndexType.DataIndexInCategory)
								: parameterDescription.GetDataIndex(CommunicationObjectDataIndexType.DataIndex);


							if (index != null)
							{
								Buffer.BlockCopy(_archive.GetDataWithConvertedUnit(parameterData), 0, resultValue, index.Value, parameterDescription.DataLength);
							}
						}
					}
				}
			}

			return resultValue;
		}

		/// <summary>
		/// When the history manager was never created there is no history to clear, so it is not
		/// created just for this call.
		/// </summary>
		internal void ClearHistory(IConfigurationTerminal configuration)
		{
			if (_historyObjectManager.IsValueCreated)
			{
				_historyObjectManager.Value.ClearHistory(configuration);
			}
		}
	}
}
