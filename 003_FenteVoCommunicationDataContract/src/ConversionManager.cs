/*
 * Turns configuration descriptions and controller entity objects into data-contract objects
 * (Controller* types), and maps a few contract values back to communication types. The instance
 * methods share two caches: converted communication objects, keyed by number and kind, and
 * converted names, keyed by the source name object. Within one conversion, each source object is
 * therefore converted once, and every reference to it gets the same result instance. The top-level
 * conversions (alarm list, commands, history, names, statistic, groups, single setpoint or value)
 * clear both caches first. The other instance methods reuse whatever is already cached. Static
 * methods never touch the caches and convert each call independently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Terminals;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.Configuration.EcuUnit;
using FenteVo.Controller.Configuration.ExtensionModule;
using FenteVo.Controller.DataTypes;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.Cooperation.WinApiWrapper;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Holds the configuration used for lookups and the two conversion caches. Instance results can
	/// share objects, so repeated calls between clears return the same ControllerName and
	/// ControllerComObject references.
	/// </summary>
	public class ConversionManager
	{
		/// <summary>
		/// Source of value, parameter, group, history and application descriptions. Commands and
		/// statistic items are checked against its values description before they are converted.
		/// </summary>
		private readonly IConfigurationTerminal _configuration;
		/// <summary>
		/// Name cache filled by ConvertName. Lookups use the dictionary's default comparer on the
		/// IName key, so the same source name object always maps to one ControllerName until the
		/// next clear.
		/// </summary>
		private readonly Dictionary<IName, ControllerName> _convertedControllerNamesBuffer = new Dictionary<IName, ControllerName>();
		/// <summary>
		/// Communication object cache, searched linearly. An entry matches on Number together with
		/// the result type (setpoint or value), so a parameter and a value that share a number are
		/// kept apart.
		/// </summary>
		private readonly List<ControllerComObject> _convertedObjectsBuffer = new List<ControllerComObject>();

		public ConversionManager(IConfigurationTerminal configuration)
		{
			_configuration = configuration;
		}

		/// <summary>
		/// Converts one alarm or diagnostic record and appends it to the given collection. A null
		/// Kind stays null, and a non-null Kind is cast by numeric value. ColorMode is also cast by
		/// number, so the two enums must share values.
		/// </summary>
		private void AddAlarmListRecord(AlarmListRecord alarmListRecord, ICollection<ControllerAlarm> alarmListRecordCollection)
		{
			var controllerRecord = new ControllerAlarm
				{
					Reason = ConvertName(alarmListRecord.Reason),
					Prefix = ConvertName(alarmListRecord.Prefix),
					FailureModeIdentifier = alarmListRecord.FailureModeIdentifier,
					IsActive = alarmListRecord.IsActive,
					IsConfirmed = alarmListRecord.IsConfirmed,
					Kind = alarmListRecord.Kind != null ? (ControllerDiagnosticCode)alarmListRecord.Kind : (ControllerDiagnosticCode?)null,
					ProtectionLevel = alarmListRecord.ProtectionLevel,
					FaultCode = alarmListRecord.FaultCode,
					Occurred = alarmListRecord.Occurred,
					ColorMode = (ControllerAlarmRecordColorMode)alarmListRecord.ColorMode,
					Source = alarmListRecord.Source,
					EcuUnitIndex = alarmListRecord.ECUUnitIndex,
					EcuUnitName = ConvertName(alarmListRecord.ECUUnitName)
				};
			alarmListRecordCollection.Add(controllerRecord);
		}

		/// <summary>
		/// Empties both caches, so nothing converted by an earlier call is reused. Only the
		/// top-level conversions call this, and the nested helpers rely on the caches staying
		/// intact during one conversion.
		/// </summary>
		private void ClearBuffers()
		{
			_convertedObjectsBuffer.Clear();
			_convertedControllerNamesBuffer.Clear();
		}

		private static ControllerAccessMode ConvertAccessMode(AccessMode accessMode)
		{
			// Numeric cast: each AccessMode member maps to the ControllerAccessMode member with
			// the same underlying value.
			return (ControllerAccessMode)accessMode;
		}

		/// <summary>
		/// The contract numbers its data types otherwise than the tables do: by name, the signed types as Integer.
		/// </summary>
		private static ControllerDataType ConvertDataType(DataTypeIdentifier identifier)
		{
			switch (identifier)
			{
				case DataTypeIdentifier.Signed8: return ControllerDataType.Integer8;
				case DataTypeIdentifier.Signed16: return ControllerDataType.Integer16;
				case DataTypeIdentifier.Signed32: return ControllerDataType.Integer32;
				// This target member is spelled differently from the source name, so name parsing
				// in the default branch could not find it.
				case DataTypeIdentifier.IpAddress: return ControllerDataType.IpAddres;
				case DataTypeIdentifier.TelephoneNumber: return ControllerDataType.PhoneNumber;
				// Every identifier not listed above is matched by member name, e.g. Unsigned8
				// resolves to ControllerDataType.Unsigned8 only if a member of that exact name
				// exists. Otherwise Enum.Parse throws ArgumentException.
				default: return (ControllerDataType)Enum.Parse(typeof(ControllerDataType), identifier.ToString());
			}
		}

		/// <summary>
		/// Builds the contract alarm list from the raw list, along with the caller-supplied alarm
		/// and horn output states, which may be null when unknown. The global counters are copied
		/// as given and are not recounted from the records.
		/// </summary>
		public ControllerAlarmList ConvertAlarmList(AlarmList alarmList, bool? logicalBinaryOutputAlarm, bool? logicalBinaryOutputHorn)
		{
			// Clears the caches so names from earlier conversions are not reused. Records that
			// share a source name object within this list still share one ControllerName.
			ClearBuffers();

			ControllerAlarmList controllerAlarmList = new ControllerAlarmList
				{
					IsExtendedAlarmList = alarmList.IsExtendedAlarmList,
					GlobalActiveRecordsCount = alarmList.ActiveRecordsCount,
					GlobalNotConfirmedRecordsCount = alarmList.NotConfirmedRecordsCount,
					GlobalRecordsCount = alarmList.RecordsCount,
					IsAlarmIndicated = logicalBinaryOutputAlarm,
					IsHornActive = logicalBinaryOutputHorn,
					GlobalState = GetGlobalState(alarmList)
				};

			// Only records marked IsUsed are copied, so the copied record count can be lower than
			// the copied RecordsCount.
			foreach (var alarm in alarmList.Records.Where((r) => r.IsUsed))
			{
				AddAlarmListRecord(alarm, controllerAlarmList.Records);
			}

			// DiagnosticCodes is assigned only when the source carries diagnostic codes. Otherwise
			// the contract property keeps whatever ControllerAlarmList initialises it to.
			if (alarmList.DiagnosticCodes != null)
			{
				controllerAlarmList.DiagnosticCodes = new List<ControllerAlarm>();

				foreach (var code in alarmList.DiagnosticCodes.Where((r) => r.IsUsed))
				{
					AddAlarmListRecord(code, controllerAlarmList.DiagnosticCodes);
				}
			}

			return controllerAlarmList;
		}

		/// <summary>
		/// Each list is rated first, then the two ratings are merged with the precedence
		/// Unconfirmed over Confirmed over NoRecords. Example: alarms rated Confirmed and
		/// diagnostics rated Unconfirmed gives UnconfirmedRecords. Alarms rated Confirmed with no
		/// diagnostic list gives ConfirmedRecords.
		/// </summary>
		private static ControllerAlarmList.State GetGlobalState(AlarmList alarmList)
		{
			var alarmListState = ControllerAlarmList.State.NoRecords;
			if (alarmList.Records.Any(r => r.IsUsed))
			{
				// A list with at least one used record is Confirmed only if every record in it
				// reports IsConfirmed. The All check runs over every record, used or not.
				alarmListState = alarmList.Records.All(r => r.IsConfirmed) ? ControllerAlarmList.State.ConfirmedRecords : ControllerAlarmList.State.UnconfirmedRecords;
			}

			var diagnosticCodeState = ControllerAlarmList.State.NoRecords;
			// A missing diagnostic list counts as NoRecords, so the alarm records alone decide the
			// result.
			if (alarmList.DiagnosticCodes != null)
			{
				if (alarmList.DiagnosticCodes.Any(r => r.IsUsed))
				{
					diagnosticCodeState = alarmList.DiagnosticCodes.All(r => r.IsConfirmed) ? ControllerAlarmList.State.ConfirmedRecords : ControllerAlarmList.State.UnconfirmedRecords;
				}
			}

			if (alarmListState == ControllerAlarmList.State.UnconfirmedRecords || diagnosticCodeState == ControllerAlarmList.State.UnconfirmedRecords)
			{
				return ControllerAlarmList.State.UnconfirmedRecords;
			}

			if (alarmListState == ControllerAlarmList.State.ConfirmedRecords || diagnosticCodeState == ControllerAlarmList.State.ConfirmedRecords)
			{
				return ControllerAlarmList.State.ConfirmedRecords;
			}

			return ControllerAlarmList.State.NoRecords;
		}

		/// <summary>
		/// Returns null for a null sequence and an empty list for an empty one. Names go through
		/// the shared cache without clearing it first.
		/// </summary>
		public List<ControllerEcuUnit> ConvertEcuUnitDescriptions(IEnumerable<IEcuUnitDescription> source)
		{
			if (source == null)
			{
				return null;
			}

			return source.Select(ConvertEcuUnitDescription).ToList();
		}

		/// <summary>
		/// Name and version may come back null when the source has no name collection or no
		/// version.
		/// </summary>
		private ControllerEcuUnit ConvertEcuUnitDescription(IEcuUnitDescription source)
		{
			return new ControllerEcuUnit
			{
				Name = ConvertName(source.NameDescription),
				Version = ConvertApplicationVersion(source.EsfVersion),
				SourceAddress = source.SourceAddress,
				TargetAddress = source.TargetAddress
			};
		}

		/// <summary>
		/// Static and cache-free. Null input gives null, and empty input gives an empty array.
		/// </summary>
		public static ControllerScreenTemplateDescription[] ConvertScreenTemplateDescriptions(IEnumerable<IScreenTemplateDescription> source)
		{
			if (source == null)
			{
				return null;
			}

			return source.Select(ConvertScreenTemplateDescription).ToArray();
		}

		private static ControllerScreenTemplateDescription ConvertScreenTemplateDescription(IScreenTemplateDescription source)
		{
			return new ControllerScreenTemplateDescription
			{
				TerminalCode = source.TerminalCode,
				DisplayCode = source.DisplayCode,
				Description = source.Description
			};
		}

		/// <summary>
		/// Null list gives null. Each periphery becomes one contract entry, in source order.
		/// </summary>
		public static List<ControllerPeriphery> ConvertPeripheries(PeripheryList peripheryList)
		{
			if (peripheryList == null)
			{
				return null;
			}

			return peripheryList.Select(ConvertPeriphery).ToList();
		}

		private static ControllerPeriphery ConvertPeriphery(Periphery periphery) => new ControllerPeriphery
		{
			HardwareVersion = ConvertApplicationVersion(periphery.HardwareVersion),
			SoftwareVersion = ConvertApplicationVersion(periphery.SoftwareVersion),
			ModuleType = periphery.ModuleType,
			ModuleName = periphery.ModuleName,
			ModuleAddress = periphery.ModuleAddress
		};

		/// <summary>
		/// Null stays null. Otherwise all four version parts are copied one-to-one.
		/// </summary>
		private static ControllerApplicationVersion ConvertApplicationVersion(ApplicationVersion applicationVersion)
		{
			if (applicationVersion == null)
			{
				return null;
			}

			return new ControllerApplicationVersion
			{
				Major = applicationVersion.Major,
				Minor = applicationVersion.Minor,
				Patch = applicationVersion.Patch,
				Build = applicationVersion.Build
			};
		}

		/// <summary>
		/// Central conversion for one setpoint or value description. It returns a cached instance
		/// when one exists. Otherwise it builds the type-specific part, fills the shared fields,
		/// caches the object and then resolves the limits. Null input gives null, and a description
		/// that is neither a parameter nor a value throws ArgumentException.
		/// </summary>
		public ControllerComObject ConvertComObjectDescription(IComObjectDescription comObjectDescription)
		{
			if (comObjectDescription == null)
			{
				return null;
			}

			// A description that implements both interfaces is treated as a parameter, because
			// every branch below tests the parameter cast first.
			var comParameterDescription = comObjectDescription as IParameterDescription;
			var comValueDescription = comObjectDescription as IValueDescription;

			ControllerComObject convertedComObject = null;

			if (comParameterDescription != null)
			{
				// A cache hit requires both the same Number and the result type matching the
				// description's kind.
				convertedComObject = _convertedObjectsBuffer.Find(obj => comObjectDescription.Number == obj.Number && obj is ControllerSetpoint);
			}
			else if (comValueDescription != null)
			{
				convertedComObject = _convertedObjectsBuffer.Find(obj => comObjectDescription.Number == obj.Number && obj is ControllerValue);
			}

			if (convertedComObject != null)
			{
				// Returning the cached object means every group, limit or command referring to
				// this number shares one instance.
				return convertedComObject;
			}

			if (comParameterDescription != null)
			{
				// The setpoint part converts its substitutes and force-value sources recursively,
				// before this object itself has been added to the cache.
				convertedComObject = ConvertSetpointSpecificPart(comParameterDescription);
			}
			else if (comValueDescription != null)
			{
				convertedComObject = ConvertValueSpecificPart(comValueDescription);
			}
			else
			{
				throw new ArgumentException();
			}

			convertedComObject.Number = comObjectDescription.Number;
			// The description itself serves as the IName, so its name goes through the name cache
			// like any other.
			convertedComObject.Name = ConvertName(comObjectDescription);
			// A new dimension wrapper is created on every conversion. Only its name comes from the
			// cache.
			convertedComObject.Dimension = new ControllerDimension { Name = ConvertName(comObjectDescription.Dimension) };
			// The string list is filled only for Unsigned8 objects. Other data types leave
			// StringList unset.
			if ( comObjectDescription.DataTypeIdentifier == FenteVo.GlobalShared.DataTypeIdentifier.Unsigned8)
				convertedComObject.StringList = ConvertStrList(comObjectDescription);

			// The object is cached before its limits are converted. A limit whose variable object
			// resolves to this same number and kind therefore gets this instance back instead of
			// converting it again.
			_convertedObjectsBuffer.Add(convertedComObject);

			// Both limits are scaled by the same expanded-limits flag.
			convertedComObject.LowLimit = ConvertComObjectLimit(comObjectDescription.LowLimit, comObjectDescription.IsExpandedLimits);
			convertedComObject.HighLimit = ConvertComObjectLimit(comObjectDescription.HighLimit, comObjectDescription.IsExpandedLimits);

			convertedComObject.DecimalPlaces = comObjectDescription.DecimalPlaces;
			// Can throw for identifiers that have no same-named contract data type, see
			// ConvertDataType.
			convertedComObject.DataType = ConvertDataType(comObjectDescription.DataTypeIdentifier);
			convertedComObject.DataLength = comObjectDescription.DataLength;
			// Numeric cast, so conversion group values must match between the two enums.
			convertedComObject.ConversionGroup = (ControllerConversionGroupType)comObjectDescription.ConversionGroup;
			convertedComObject.ConversionSwitchInternalValue = comObjectDescription.ConversionSwitchInternalValue;
			convertedComObject.ConversionFormatSwitchDescription = ConvertFormatSwitchDescription(comObjectDescription.FormatSwitchDescription);

			return convertedComObject;
		}

		/// <summary>
		/// Copies the setpoint flags, then converts the optional substitute and force-value lists.
		/// A null list leaves the matching property unset, while an empty list gives an empty
		/// collection.
		/// </summary>
		private ControllerSetpoint ConvertSetpointSpecificPart(IParameterDescription setpointDescription)
		{
			ControllerSetpoint controllerSetpoint = new ControllerSetpoint
			{
				IsRestored = setpointDescription.IsRestored,
				IsSynchronized = setpointDescription.IsSynchronized,
				AccessLevel = setpointDescription.AccessLevel,
				SelectedLatch = setpointDescription.SelectedLatch,
				IsAdvanced = setpointDescription.IsAdvanced,
				DefaultValue = setpointDescription.DefaultValue,
				SubstituteSwitchNumber = setpointDescription.SubstSwitchNumber
			};

			if (setpointDescription.SubstSourceParametersDescription != null)
			{
				var convertedSubstitutes = new List<ControllerSetpoint>();
				foreach (var substitute in setpointDescription.SubstSourceParametersDescription)
				{
					// Each substitute is converted through the shared cache and cast to
					// ControllerSetpoint. The cast throws InvalidCastException unless the
					// substitute is a parameter description.
					convertedSubstitutes.Add((ControllerSetpoint)ConvertComObjectDescription(substitute));
				}
				controllerSetpoint.Substitutes = convertedSubstitutes;
			}

			if (setpointDescription.ForceValueItemsDescription != null)
			{
				var convertedForceValueSources = new List<ControllerForceValueSource>();
				foreach (var forceValueSource in setpointDescription.ForceValueItemsDescription)
				{
					convertedForceValueSources.Add(ConvertForceValueSourceDescription(forceValueSource));
				}
				controllerSetpoint.ForceValueSources = convertedForceValueSources;
			}

			return controllerSetpoint;
		}

		/// <summary>
		/// Builds the value-specific part, mainly the bit name lists. When BitNames is empty,
		/// BitNames, FullBitNames and BitPrefixNames stay at their defaults. BitNames and
		/// BitPrefixNames must be non-null, because Any is called on them.
		/// </summary>
		internal ControllerValue ConvertValueSpecificPart(IValueDescription valueDescription)
		{
			var controllerValue = new ControllerValue
			{
				IsNameIndex = valueDescription.DataTypeIsNameIndex,
				IsExplicitBitNameList = valueDescription.IsExplicitBitNameList,
				HasState = valueDescription.HasState
			};

			if (valueDescription.BitNames.Any())
			{
				controllerValue.BitNames = new ControllerNameCollection();
				controllerValue.BitNames.AddRange(valueDescription.BitNames.Select(ConvertName));

				controllerValue.FullBitNames = new ControllerNameCollection();
				if (valueDescription.BitPrefixNames.Any())
				{
					controllerValue.BitPrefixNames = new ControllerNameCollection();
					controllerValue.BitPrefixNames.AddRange(valueDescription.BitPrefixNames.Select(ConvertName));

					// Pairs prefixes and bit names by position, e.g. prefixes [Gen, Mains] and
					// names [breaker, fail] give [Gen breaker, Mains fail]. Zip stops at the
					// shorter list, so surplus bit names get no full name.
					controllerValue.FullBitNames.AddRange(controllerValue.BitPrefixNames
						.Zip(controllerValue.BitNames, ConcatenateControllerNameWithPrefix));
				}
				else
				{
					// Converting the same source names again hits the name cache, so FullBitNames
					// holds the very same ControllerName instances as BitNames.
					controllerValue.FullBitNames.AddRange(valueDescription.BitNames.Select(ConvertName));
				}
			}

			return controllerValue;
		}

		/// <summary>
		/// Joins a prefix and a name for every language by position, plus the selected name. The
		/// result is a new object that is not cached, and its language count is the shorter of the
		/// two collections.
		/// </summary>
		private static ControllerName ConcatenateControllerNameWithPrefix(ControllerName prefixControllerName, ControllerName controllerName)
		{
			var controllerNameWithPrefix = new ControllerName();

			controllerNameWithPrefix.NamesCollection.AddRange(prefixControllerName.NamesCollection
				.Zip(controllerName.NamesCollection, ConcatenateNameWithPrefix));

			controllerNameWithPrefix.SelectedName = ConcatenateNameWithPrefix(prefixControllerName.SelectedName, controllerName.SelectedName);

			return controllerNameWithPrefix;
		}

		private static string ConcatenateNameWithPrefix(string prefixName, string name)
		{
			// An empty prefix yields the bare name, so no leading space appears. Example: prefix
			// "" with name "Oil" gives "Oil", while "Gen" with "Oil" gives "Gen Oil".
			if (prefixName == string.Empty)
			{
				return name;
			}

			return prefixName + " " + name;
		}

        /// <summary>
        /// Converts every string list item through the name cache, in source order. StringListItems
        /// must be non-null.
        /// </summary>
        public ControllerNameCollection ConvertStrList(IComObjectDescription comObjectDescription)
        {
            var res = new ControllerNameCollection();
            res.AddRange(comObjectDescription.StringListItems.Select(ConvertName));
            
            return res;
        }
		/// <summary>
		/// Null description gives null. A conversion function number with no matching contract
		/// member becomes Unknown instead of an undefined enum value.
		/// </summary>
		private ControllerComObjectFormatSwitchDescription ConvertFormatSwitchDescription(IComObjectFormatSwitchDescription formatSwitchDescription)
		{
			if (formatSwitchDescription != null)
			{
				return new ControllerComObjectFormatSwitchDescription
				{
					ConversionFunction = Enum.IsDefined(typeof(ControllerConversionFunctionType), (int)formatSwitchDescription.ConversionFunction)
						? (ControllerConversionFunctionType)formatSwitchDescription.ConversionFunction
						: ControllerConversionFunctionType.Unknown,

					Dimension = ConvertName(formatSwitchDescription.Dimension),
					DimensionAlternative = ConvertName(formatSwitchDescription.DimensionAlternative),
					DecimalPlaces = formatSwitchDescription.DecimalPlaces,
					DecimalPlacesAlternative = formatSwitchDescription.DecimalPlacesAlternative
				};
			}
			return null;
		}

		/// <summary>
		/// Converts one force-value entry. Its Source and Source.ComObject are dereferenced
		/// directly, and the object goes through the shared cache.
		/// </summary>
		private ControllerForceValueSource ConvertForceValueSourceDescription(IForceValueItemDescription forceValueSource)
		{
			return new ControllerForceValueSource
			{
				ActivatingBitIndex = forceValueSource.ActivatingBitIndex,
				Source = ConvertComObjectDescription(forceValueSource.Source.ComObject)
			};
		}

		/// <summary>
		/// Null limit gives null. A limit can carry a constant, a named limit and a variable object
		/// at once. The name and variable parts are set only when present.
		/// </summary>
		private ControllerComObjectLimit ConvertComObjectLimit(IComObjectLimit comObjectLimit, bool isExpandedLimits)
		{
			if (comObjectLimit == null)
			{
				return null;
			}

			var convertedLimit = new ControllerComObjectLimit
			{
				ConstantLimit = comObjectLimit.ConstValue * (isExpandedLimits ? 1000 : 1)
			};
			if (comObjectLimit.NameDescription != null)
			{
				convertedLimit.StringLimit = ConvertName(comObjectLimit.NameDescription);
			}
			if (comObjectLimit.ComObject != null)
			{
				convertedLimit.VariableLimit = ConvertComObjectDescription(comObjectLimit.ComObject);
			}

			return convertedLimit;
		}

		/// <summary>
		/// Returns null when the command references a statistic value whose number is missing from
		/// the configured values. Callers drop such commands. A command without a statistic value
		/// is kept, with StatisticValue null.
		/// </summary>
		private ControllerCommand ConvertCommand(ICommandDescription commandDescription)
		{
			if (commandDescription.StatisticValue != null && _configuration.ValuesDescription.FindComObject(commandDescription.StatisticValue.Number) == null)
			{
				return null;
			}

			return new ControllerCommand
			{
				AccessLevel = commandDescription.AccessLevel,
				IsStatistic = commandDescription.IsStatistic,
				Name = ConvertName(commandDescription),
				Number = commandDescription.Number,
				SelectedLatch = commandDescription.SelectedLatch,
				StatisticValue = (ControllerValue)ConvertComObjectDescription(commandDescription.StatisticValue)
			};
		}

		/// <summary>
		/// Clears the caches, then converts each command in order. Null results from ConvertCommand
		/// are skipped, so the output can be shorter than the input.
		/// </summary>
		public ControllerCommandCollection ConvertCommands(IEnumerable<ICommandDescription> commandsDescription)
		{
			ClearBuffers();

			var convertedCommands = new ControllerCommandCollection();

			foreach (var command in commandsDescription)
			{
				var convertedCommand = ConvertCommand(command);
				if (convertedCommand != null)
				{
					convertedCommands.Add(convertedCommand);
				}
			}

			return convertedCommands;
		}

		/// <summary>
		/// Converts a group with its direct items and subgroups. Empty subgroups are dropped. The
		/// whole group yields null when it has no direct item and no non-empty subgroup.
		/// </summary>
		private ControllerGroup ConvertGroupDescription(IGroupDescription groupDescription)
		{
			var atLeastOneComObject = false;

			var controllerGroup = new ControllerGroup
				                      {
					                      Name = ConvertName(groupDescription),
					                      ContentsIdentification = groupDescription.ContentsIdentification,
					                      GroupIdentification = groupDescription.GroupIdentification,
					                      IsSealed = groupDescription.IsSealedGroup,
					                      IsHiddenForComObjectType =
						                      (groupDescription.IsHiddenByType(CommunicationObjectType.Command) ? ControllerComObjectType.Command : ControllerComObjectType.None) |
						                      (groupDescription.IsHiddenByType(CommunicationObjectType.Statistic) ? ControllerComObjectType.Statistic : ControllerComObjectType.None),
					                      IsInvisibleExternal = groupDescription.IsInvisibleExternal
				                      };

			foreach (var comObject in groupDescription)
			{
				var comObjectItem = ConvertGroupItemDescription(comObject);
				controllerGroup.ComObjects.Add(comObjectItem);
				atLeastOneComObject = true;
			}

			if (groupDescription.SubGroups != null)
			{
				foreach (var subGroup in groupDescription.SubGroups)
				{
					var controllerSubGroup = new ControllerSubGroup
							     {
								     Name = ConvertName(subGroup),
								     ContentsIdentification = subGroup.SubGroupContentsIdentification,
								     GroupIdentification = subGroup.SubGroupIdentification,
								     IsHiddenForComObjectType = ControllerComObjectType.None
							     };

					var containsCommunicationObject = false;
					foreach (var comObject in subGroup)
					{
						var comObjectItem = ConvertGroupItemDescription(comObject);
						controllerSubGroup.ComObjects.Add(comObjectItem);
						containsCommunicationObject = true;
					}
					// Example: a group with no direct items and two subgroups, one empty and one
					// with two items, is returned with just the second subgroup.
					if (containsCommunicationObject)
					{
						controllerGroup.SubGroups.Add(controllerSubGroup);
						atLeastOneComObject = true;
					}
				}
			}

			if (!atLeastOneComObject)
			{
				return null;
			}

			return controllerGroup;
		}

		/// <summary>
		/// Converts every group and keeps only the non-null ones, in source order. The lazy Select
		/// is evaluated once, by AddRange.
		/// </summary>
		private ControllerGroupCollection ConvertGroupDescriptionCollection(IGroupDescriptionCollection groupDescriptionCollection)
		{
			var groupCollection = new ControllerGroupCollection();
			var convertedGroupDescriptions = groupDescriptionCollection.Select(ConvertGroupDescription);

			groupCollection.AddRange(convertedGroupDescriptions.Where((group) => group != null));

			return groupCollection;
		}

		/// <summary>
		/// Items referencing the same communication object share one converted instance, through
		/// the cache.
		/// </summary>
		private ControllerGroupItem ConvertGroupItemDescription(IGroupItemDescription groupItemDescription)
		{
			return new ControllerGroupItem
				{
					ComObject = ConvertComObjectDescription(groupItemDescription.ComObject),
					IsHidden = groupItemDescription.IsHidden
				};
		}

		/// <summary>
		/// Clears the caches, builds the columns from the configured history description, then
		/// copies every record not flagged invalid. The columns follow the configuration, not the
		/// data in the given history.
		/// </summary>
		public ControllerHistory ConvertHistory(History history)
		{
			ClearBuffers();

			ControllerHistory historyCollection = new ControllerHistory();
			foreach (var historyItem in _configuration.HistoryDescription)
			{
				historyCollection.Columns.Add(new ControllerHistoryColumnDescription
					                            {
						                            ComObject = ConvertComObjectDescription(historyItem.ComObject),
						                            Name = ConvertName(historyItem.NameDescription)
					                            });
			}

			foreach (var record in history.Records.Where((record)=>!record.IsInvalid))
			{
				historyCollection.Records.Add(new ControllerHistoryRecord
					                            {
						                            TimeStamp = ConvertTimeStamp(record.TimeStamp),
						                            TextData = record.TextData,
						                            Prefix = ConvertName(record.Prefix),
						                            Reason = ConvertName(record.Reason),
						                            Data = record.Data,
						                            ColorMode = (ControllerHistoryRecordColorMode)record.ColorMode
					                            });
			}

			return historyCollection;
		}

		/// <summary>
		/// Null gives null. Controller ids that are undefined become Unknown, and the raw hardware
		/// version is wrapped in ApplicationVersion before conversion.
		/// </summary>
		private static ControllerIdentification ConvertIl3Identification(Il3Identification identification)
		{
			if (identification == null)
			{
				return null;
			}

			var controllerIdentification = new ControllerIl3Identification
			{
				ControllerId = ConvertControllerType(identification.ControllerId),
				FirmwareBranch = identification.FirmwareBranch,
				ApplicationType = identification.ApplicationType,
				HardwareType = identification.HardwareType,
				SerialNumber = identification.SerialNumber,
				HardwareVersion = ConvertApplicationVersion(new ApplicationVersion(identification.HardwareVersion)),
				HardwareName = identification.HardwareName,
				HeatingFoilResistance = identification.HeatingFoilResistance,
				HardwareFeatures = new BitArray(BitConverter.GetBytes(identification.HardwareFeatures)),
				UsbProductId = identification.UsbProductId,
				Version = identification.Version
			};

			return controllerIdentification;
		}

		/// <summary>
		/// Any value that is not a declared ControllerType member, e.g. a number from a newer
		/// device, maps to ControllerType.Unknown.
		/// </summary>
		private static ControllerType ConvertControllerType(ControllerType controllerType)
		{
			if (Enum.IsDefined(typeof(ControllerType), controllerType))
			{
				return controllerType;
			}

			return ControllerType.Unknown;
		}

		/// <summary>
		/// Null gives null. DongleFeatures and IdChipFeatures are read directly, so both must be
		/// present. The chip EEPROM part is optional and set only when present.
		/// </summary>
		private static ControllerIdentification ConvertLegacyIdentification(LegacyIdentification identification)
		{
			if (identification == null)
			{
				return null;
			}

			var controllerIdentification = new ControllerLegacyIdentification
			{
				DongleFeatures = new ControllerIdentificationFeatures { Branch = identification.DongleFeatures.Branch, Features = identification.DongleFeatures.Features },
				DongleEeprom = identification.DongleEeprom == null ? null : identification.DongleEeprom.ToArray(), //copy array, so it always can be displayed correctly
				IdentificationChipFeatures = new ControllerIdentificationFeatures { Branch = identification.IdChipFeatures.Branch, Features = identification.IdChipFeatures.Features }
			};
			if (identification.IdChipEeprom != null)
			{
				controllerIdentification.IdentificationChipEeprom = new ControllerIdentificationEeprom
				{
					Name = identification.IdChipEeprom.Name,
					RawAdditionals = identification.IdChipEeprom.Additionals.Raw,
					RawCommunications = identification.IdChipEeprom.Communications.Raw,
					HardwareVersion = ConvertApplicationVersion(new ApplicationVersion(identification.IdChipEeprom.HardwareVersion.Version)),
					RawInputs = identification.IdChipEeprom.Inputs.Raw,
					RawOthers = identification.IdChipEeprom.Others.Raw,
					RawOutputs = identification.IdChipEeprom.Outputs.Raw,
					SerialNumber = identification.IdChipEeprom.SerialNumber,
					Version = identification.IdChipEeprom.Version
				};
			}

			return controllerIdentification;
		}

		/// <summary>
		/// Static. The identification is tried as legacy first, then as IL3. For any other
		/// identification type both converters receive null, so Identification ends up null.
		/// </summary>
		public static ControllerInformation ConvertInformation(FenteVo.Controller.Entities.Identification identification, ControllerType controllerType, SerialNumber serialNumber, string identificationString, bool canExecuteCommands, ApplicationVersion firmwareVersion, string firmwareVersionAsString, ProgramIdentification archiveCreator, Unsigned32 passwordDecode)
		{
			var controllerInformation =
				new ControllerInformation
				{
					Identification = ConvertLegacyIdentification(identification as LegacyIdentification) ?? ConvertIl3Identification(identification as Il3Identification),
					ControllerType = (int)controllerType,
					IdentificationString = identificationString,
					SerialNumber = serialNumber,
					ArchiveCreator = ConvertProgramIdentification(archiveCreator),
					CanExecuteCommands = canExecuteCommands,
					FirmwareVersion = ConvertApplicationVersion(firmwareVersion),
					FirmwareVersionAsString = firmwareVersionAsString,
					PasswordDecode = passwordDecode != null ? passwordDecode.ToString() : null
				};
			return controllerInformation;
		}

		/// <summary>
		/// Reads versions, application info and parameter capabilities from the configuration.
		/// Names use the shared cache without clearing it.
		/// </summary>
		public ControllerConfigurationInformation ConvertConfigurationInformation(string gensetName, byte? applicationMode, bool isUserManagementCloningSupported)
		{
			var controllerConfigInfo = new ControllerConfigurationInformation
				{
					ConfigurationVersion = _configuration.ConfigurationVersion.ConfigFormat,
					TerminalConfigurationVersion = _configuration.ConfigurationVersion.ConfigFormatTerminal,
					TerminalWithFontConfigurationVersion = _configuration.ConfigurationVersion.ConfigFormatTerminalWithFont,
					Application = new ControllerApplicationInformation
						{
							Branch = _configuration.ApplicationInfo.Branch,
							BranchName = ConvertName(_configuration.ApplicationInfo.BranchName),
							Type = _configuration.ApplicationInfo.Application,
							TypeName = ConvertName(_configuration.ApplicationInfo.ApplicationName),
							Version = ConvertApplicationVersion(_configuration.ApplicationInfo.Version)
						},
					ControllerType = (int)_configuration.ConfigurationVersion.ControllerType,
					ConfigurationCreator = ConvertProgramIdentification(_configuration.ConfigurationCreator),
					ConfigurationSupportsAdvancedParameters = _configuration.ParametersDescription.SupportsAdvancedParameters,
					ConfigurationSupportsDefaultParameters = _configuration.ParametersDescription.SupportsDefaultParameters,
					GensetName = gensetName,
					IsUserManagementCloningSupported = isUserManagementCloningSupported,
					ApplicationMode = applicationMode == null ? null : ConvertApplicationMode(_configuration.ConfigurationVersion.ControllerType, (byte)applicationMode),
					AccessMode = ConvertAccessMode(_configuration.AccessMode)
				};

			return controllerConfigInfo;
		}

		/// <summary>
		/// Null gives null. ProgramName is the enum member name, which is null from Enum.GetName
		/// when the code is not a defined ProgramCode.
		/// </summary>
		private static ControllerProgramIdentification ConvertProgramIdentification(ProgramIdentification programIdentification)
		{
			if (programIdentification == null)
			{
				return null;
			}

			var controllerProgramIdentification = new ControllerProgramIdentification
				{
					ProgramCode = (int)programIdentification.Code,
					ProgramName = Enum.GetName(typeof(ProgramCode), programIdentification.Code),
					Version = ConvertApplicationVersion(programIdentification.Version)
				};
			return controllerProgramIdentification;
		}

		/// <summary>
		/// Wraps the raw byte in a mode object, keeping the raw byte in AsByte in every branch. For
		/// the listed controller families the Mode field holds the byte when it is a defined mode,
		/// otherwise byte.MaxValue. Other controller types get only the raw byte.
		/// </summary>
		private static ControllerApplicationMode ConvertApplicationMode(ControllerType controllerType, byte applicationMode)
		{
			switch (controllerType)
			{
				case ControllerType.IL3:
				case ControllerType.IL3s:
                case ControllerType.IL3sPlus:
				{
					var controllerMode = new Il3ControllerApplicationMode { AsByte = applicationMode };
					controllerMode.Mode = (Il3ControllerApplicationMode.IL3ApplicationMode)((byte)(Enum.IsDefined(typeof(Il3ControllerApplicationMode.IL3ApplicationMode), applicationMode) ? applicationMode : byte.MaxValue));
					return controllerMode;
				}
				case ControllerType.IGS:
				case ControllerType.IGSl:
                case ControllerType.ID:
                case ControllerType.IDl:
                case ControllerType.IDm:
				{
					var controllerMode = new BpcControllerApplicationMode { AsByte = applicationMode };
					controllerMode.Mode = (BpcControllerApplicationMode.BpcApplicationMode)((byte)(Enum.IsDefined(typeof(BpcControllerApplicationMode.BpcApplicationMode), applicationMode) ? applicationMode : byte.MaxValue));
					return controllerMode;
				}
				default:
					return new ControllerApplicationMode { AsByte = applicationMode };
			}
		}

		/// <summary>
		/// Copies each language in order. DateFormat is cast by numeric value.
		/// </summary>
		public static ControllerLanguageCollection ConvertLanguages(ILanguageDescriptionCollection languagesDescription)
		{
			var convertedLanguages = new ControllerLanguageCollection();
			foreach (var language in languagesDescription)
			{
				convertedLanguages.Add(new ControllerLanguage
						                       {
							                       CharacterSet = language.CodePage,
							                       DateFormat = (ControllerDateFormat)language.DateTimeFormat,
							                       LocaleId = language.Identification,
							                       Name = language.Name
						                       });
			}
			return convertedLanguages;
		}

		/// <summary>
		/// Null name or null name collection gives null. Otherwise one ControllerName is built per
		/// source object and cached, so later calls with the same object return that same instance,
		/// and changes to it show up everywhere it is used.
		/// </summary>
		public ControllerName ConvertName(IName name)
		{
			if (name?.NameCollection == null)
			{
				return null;
			}

			if (_convertedControllerNamesBuffer.ContainsKey(name))
			{
				return _convertedControllerNamesBuffer[name];
			}

			var convertedName = new ControllerName
				{
					SelectedName = name.Name
				};

			convertedName.NamesCollection.AddRange(name.NameCollection);

			_convertedControllerNamesBuffer.Add(name, convertedName);
			return convertedName;
		}

		public ControllerNameCollection ConvertNames(INameDescriptionCollection names)
		{
			// A null or empty input returns null before the caches are cleared, so in that case
			// the existing cache entries survive.
			if (names == null || !names.Any())
			{
				return null;
			}

			ClearBuffers();
			var convertedNames = new ControllerNameCollection();

			convertedNames.AddRange(names.Select(ConvertName));

			return convertedNames;
		}

		/// <summary>
		/// Clears the caches and converts each statistic item whose value exists in the configured
		/// values. Other items are skipped.
		/// </summary>
		public List<ControllerStatisticItem> ConvertStatistic(Statistic statistic)
		{
			ClearBuffers();

			var statisticItems = new List<ControllerStatisticItem>();

			foreach (StatisticItem statisticItem in statistic.Items)
			{
				if (_configuration.ValuesDescription.FindComObject(statisticItem.Value.Number) == null)
				{
					continue;
				}

				statisticItems.Add(new ControllerStatisticItem
						                   {
							                   Command = ConvertCommand(statisticItem.Command),
							                   Value = (ControllerValue)ConvertComObjectDescription(statisticItem.Value)
						                   });
			}
			return statisticItems;
		}

		/// <summary>
		/// With settings present, every ControllerConversionGroupType member gets an entry, looked
		/// up by casting it numerically to ConversionGroupType. Null settings still give an object,
		/// but with a null dictionary.
		/// </summary>
		public static ControllerConversionSwitchSettings ConvertConversionSwitchSettings(IConversionSwitchSettings switchSettings)
		{
			if (switchSettings != null)
			{
				Dictionary<ControllerConversionGroupType, int?> switchSets = new Dictionary<ControllerConversionGroupType, int?>();
				var possibleValues = EnumUtils.GetValues<ControllerConversionGroupType>();
				foreach (var conversionGroup in possibleValues)
				{
					switchSets[conversionGroup] = switchSettings.GetConversionGroupCurrentValue((ConversionGroupType)conversionGroup);
				}
				return new ControllerConversionSwitchSettings
					       {
						       GlobalConversionSwitch = switchSets,
					       };
			}
			else
			{
				return new ControllerConversionSwitchSettings
					       {
						       GlobalConversionSwitch = null
					       };
			}
		}

		/// <summary>
		/// Copies the four time stamp fields unchanged.
		/// </summary>
		private static ControllerTimeStamp ConvertTimeStamp(HistoryTimeStamp timeStamp)
		{
			return new ControllerTimeStamp
				{
					EngineHours = timeStamp.EngineHours,
					Time = timeStamp.RealTimeClock,
					Index = timeStamp.Index,
					PreMortem = timeStamp.PreMortem
				};
		}

		/// <summary>
		/// Numeric cast of a nullable enum. Null stays null.
		/// </summary>
		public static SpiSlot? ConvertSpiSlot(ControllerSpiSlot? controllerSpiSlot)
		{
			return (SpiSlot?)controllerSpiSlot;
		}

		/// <summary>
		/// Maps back to the communication type. Null gives null. The private overload further below
		/// converts in the other direction.
		/// </summary>
		public static TerminalIdentification ConvertTerminalIdentification(ControllerTerminalIdentification terminalIdentification)
		{
			if (terminalIdentification == null)
			{
				return null;
			}
			return new TerminalIdentification
			{
				TerminalId = terminalIdentification.TerminalId,
				TerminalInstance = terminalIdentification.TerminalInstance
			};
		}

		/// <summary>
		/// Static conversion of discovered devices and their units. MACAddress and Units must be
		/// non-null. Unit types that are undefined become Unknown.
		/// </summary>
		public static List<ControllerDiscoveryDevice> ConvertUDPDiscoveryDevices(IEnumerable<DiscoveryDevice> discoveredDevices)
		{
			return discoveredDevices.Select(discoveredDevice => new ControllerDiscoveryDevice
					{
						AirgateIdentifier = discoveredDevice.AirgateIdentifier,
						CommunicationPort = discoveredDevice.CommunicationPort,
						Units = new List<ControllerDiscoveryUnit>(discoveredDevice.Units.Select(discoveredUnit => new ControllerDiscoveryUnit
									{
										Address = discoveredUnit.Address,
										Name = discoveredUnit.Name,
										SerialNumber = discoveredUnit.SerialNumber,
										Type = ConvertControllerType((ControllerType)discoveredUnit.Type)
									})),
						FirmwareVersion = ConvertApplicationVersion(discoveredDevice.FirmwareVersion),
						FormatVersion = new ControllerApplicationVersion
								{
									Major = discoveredDevice.FormatVersion,
									Minor = 0,
									Patch = null,
									Build = null
								},
						IPAddress = discoveredDevice.IPAddress,
						IsControllersListComplete = discoveredDevice.IsUnitsListComplete,
						MACAddress = discoveredDevice.MACAddress.ToString(),
						SelectedAccessType = (ControllerAccessType)discoveredDevice.SelectedAccessType,
						SerialNumber = discoveredDevice.SerialNumber,
						Type = ConvertDeviceType(discoveredDevice.Type)
					}).ToList();
		}

		/// <summary>
		/// Casts by value and falls back to UnknownDevice when the number has no declared member.
		/// </summary>
		private static ControllerBridgeType ConvertDeviceType(DiscoveryDevice.DeviceType deviceType)
		{
			ControllerBridgeType convertedDeviceType = (ControllerBridgeType)deviceType;
			if (!Enum.IsDefined(typeof(ControllerBridgeType), convertedDeviceType))
			{
				convertedDeviceType = ControllerBridgeType.UnknownDevice;
			}

			return convertedDeviceType;
		}

		/// <summary>
		/// Copies each port's name and description in order, and returns an empty list for empty
		/// input.
		/// </summary>
		public static List<ControllerComPortInfo> ConvertComPortInfoList(IEnumerable<ComPortInfo> comPortInfoList)
		{
			List<ControllerComPortInfo> controllerComPorts = new List<ControllerComPortInfo>();
			foreach (var comPortInfo in comPortInfoList)
			{
				controllerComPorts.Add(ConvertComPortInfo(comPortInfo));
			}

			return controllerComPorts;
		}

		private static ControllerComPortInfo ConvertComPortInfo(ComPortInfo comPortInfo)
		{
			return new ControllerComPortInfo
			{
				Name = comPortInfo.Name,
				Description = comPortInfo.Description
			};
		}

		/// <summary>
		/// Clears the caches, then converts all configured groups. Objects appearing in several
		/// groups are shared within this one result.
		/// </summary>
		public ControllerGroupCollection GetGroupsDescription()
		{
			ClearBuffers();

			return ConvertGroupDescriptionCollection(_configuration.GroupsDescription);
		}

		/// <summary>
		/// Looks up the parameter by the numeric value of the enum. An unknown number gives null,
		/// and otherwise the result is a cache-backed conversion after clearing.
		/// </summary>
		public ControllerSetpoint GetSetpoint(CommunicationObject communicationObject)
		{
			ClearBuffers();

			var setpointDescription = _configuration.ParametersDescription.FindComObject((int)communicationObject);

			if (setpointDescription == null)
			{
				return null;
			}

			return (ControllerSetpoint)ConvertComObjectDescription(setpointDescription);
		}

		/// <summary>
		/// Same as GetSetpoint, but looks in the values description and returns a ControllerValue.
		/// </summary>
		public ControllerValue GetValue(CommunicationObject communicationObject)
		{
			ClearBuffers();

			var valueDescription = _configuration.ValuesDescription.FindComObject((int)communicationObject);

			if (valueDescription == null)
			{
				return null;
			}

			return (ControllerValue)ConvertComObjectDescription(valueDescription);
		}

		/// <summary>
		/// Merges flags from the controller state and the communication state into one contract
		/// object. Nothing is derived, only copied.
		/// </summary>
		public static ControllerState ConvertState(FenteVo.Controller.Entities.ControllerState controllerState, FenteVo.Controller.Entities.CommunicationState communicationState)
		{
			ControllerState convertedState = new ControllerState
					{
						IsTerminalLocked = communicationState.IsTerminalLocked,
						IsControllerSealed = communicationState.IsControllerSealed,
						IsProgramming = communicationState.IsProgramming,
						IsInitializing = communicationState.IsInitializing,
						IsCommandingLocked = communicationState.IsCommandingLocked,
						IsModeChangeLocked = controllerState.IsModeChangeLocked,
						IsAlarmActive = controllerState.IsAlarmActive,
						IsHornActive = controllerState.IsHornActive,
						IsInvalidSoftwareDongle = controllerState.IsInvalidSoftwareDongle,
						IsFakeIdChipDetected = controllerState.IsFakeIdChipDetected,
						CommunicationModuleVersion = communicationState.CommunicationModuleVersion
					};

			return convertedState;
		}

		/// <summary>
		/// Forward mapping: names go through the shared cache, and value and index are copied.
		/// </summary>
		public List<ControllerRemoteControl> ConvertRemoteControls(IEnumerable<RemoteControl> remoteControls)
		{
			return remoteControls.Select(remoteControl => new ControllerRemoteControl
					{
						Name = ConvertName(remoteControl.Name),
						Value = remoteControl.Value,
						Index = remoteControl.Index
					}).ToList();
		}

		/// <summary>
		/// Reverse mapping: only value and index travel back. The contract name is dropped.
		/// </summary>
		public static List<RemoteControl> ConvertRemoteControls(IEnumerable<ControllerRemoteControl> remoteControls)
		{
			return remoteControls.Select(remoteControl => new RemoteControl
					{
						Value = remoteControl.Value,
						Index = remoteControl.Index
					}).ToList();
		}

		/// <summary>
		/// Null gives null. Each terminal maps to one array entry in order.
		/// </summary>
		public static ControllerTerminalDescription[] ConvertTerminalDescriptions(IEnumerable<TerminalDescription> source)
		{
			if (source == null)
			{
				return null;
			}

			return source.Select(ConvertTerminalDescription).ToArray();
		}

		private static ControllerTerminalDescription ConvertTerminalDescription(TerminalDescription source)
		{
			// Version fields may be null. Identification, Features and Status are converted
			// without null checks, so they must be present.
			return new ControllerTerminalDescription
			{
				TerminalIdentification = ConvertTerminalIdentification(source.TerminalIdentification),
				Branch = source.Branch,
				SoftwareVersion = ConvertApplicationVersion(source.SoftwareVersion),
				Features = ConvertTerminalDescriptionFeatures(source.Features),
				Status = ConvertTerminalDescriptionStatus(source.Status),
				SupportedCfgTerminalMin = source.SupportedCfgTerminalMin,
				SupportedCfgTerminalMax = source.SupportedCfgTerminalMax,
				RequiredImagesVersion = ConvertApplicationVersion(source.RequiredImagesVersion),
				ActualImagesVersion = ConvertApplicationVersion(source.ActualImagesVersion),
				ActualImagesMd5Hash = source.ActualImagesMd5Hash,
				RequiredFontsVersion = ConvertApplicationVersion(source.RequiredFontsVersion),
				ActualFontsVersion = ConvertApplicationVersion(source.ActualFontsVersion),
				ActualFontsMd5Hash = source.ActualFontsMd5Hash
			};
		}

		/// <summary>
		/// Reached through overload resolution from ConvertTerminalDescription. It dereferences
		/// source without a null check.
		/// </summary>
		private static ControllerTerminalIdentification ConvertTerminalIdentification(TerminalIdentification source)
		{
			return new ControllerTerminalIdentification
			{
				TerminalId = source.TerminalId,
				TerminalInstance = source.TerminalInstance
			};
		}

		/// <summary>
		/// Copies the four support flags one-to-one.
		/// </summary>
		private static ControllerTerminalDescriptionFeatures ConvertTerminalDescriptionFeatures(TerminalDescriptionFeatures source)
		{
			return new ControllerTerminalDescriptionFeatures
			{
				IsSplashScreenSupported = source.IsSplashScreenSupported,
				IsServiceScreenSupported = source.IsServiceScreenSupported,
				IsImagesDataSupported = source.IsImagesDataSupported,
				IsFontsDataSupported = source.IsFontsDataSupported
			};
		}

		/// <summary>
		/// Copies the three validity flags one-to-one.
		/// </summary>
		private static ControllerTerminalDescriptionStatus ConvertTerminalDescriptionStatus(TerminalDescriptionStatus source)
		{
			return new ControllerTerminalDescriptionStatus
			{
				IsFirmwareValid = source.IsFirmwareValid,
				AreFontsValid = source.AreFontsValid,
				AreImagesValid = source.AreImagesValid
			};
		}

		/// <summary>
		/// Null gives null. Module names use the shared name cache without clearing it first.
		/// </summary>
		public ControllerExtensionModule[] ConvertExtensionModules(IEnumerable<IExtensionModuleDescription> source)
		{
			if (source == null)
			{
				return null;
			}

			return source.Select(ConvertExtensionModule).ToArray();
		}

		private ControllerExtensionModule ConvertExtensionModule(IExtensionModuleDescription source)
		{
			return new ControllerExtensionModule
			{
				Code = source.Code,
				Name = ConvertName(source.NameDescription)
			};
		}
	}
}
