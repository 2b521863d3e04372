using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.DataTypes;
using FenteVo.Controller.Configuration.EcuUnit;
using FenteVo.Controller.Configuration.ExtensionModule;
using FenteVo.GlobalShared;
using System;
using System.Linq;
using System.Text;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Common extensions for IConfigurationTableLoader used in classes derived from ConfigurationTableLoader.
    /// </summary>
    public static class ConfigurationTableLoaderCommonExtensions
    {
        /// <summary>
        /// Loads values from stream in common way. Can be overridden in derived class.
        /// </summary>
        public static ValueDescriptionCollection CommonLoadValuesFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // The header is read strictly in sequence: counts, one-time count, data lengths, state
            // lengths, periods, then two pointers. Changing the order or the width of any field
            // moves every later read.
            binaryReader.BaseStream.Position = loader.ConfigurationTableLoadInfo.NumValuesCatIOffset;
            // The fourth category exists only when one-time values are supported; otherwise three
            // counts are read, and the one-time count that follows is read separately.
            int valueCategoriesCount = loader.ConfigurationTableLoadInfo.IsSupportedOneTimeCategoryValues ? 4 : 3;

            //Determine number of values in categories
            int[] numValuesCat = new int[valueCategoriesCount];
            int numValues = 0;
            for (int index = 0; index < valueCategoriesCount; index++)
            {
                if (loader.ConfigurationTableLoadInfo.IsNumOfValuesByte)
                {
                    numValuesCat[index] = binaryReader.ReadByte();
                }
                else
                {
                    numValuesCat[index] = binaryReader.ReadUInt16();
                }

                numValues += numValuesCat[index];
            }

            //Skip and process count of one time measurements
            int oneTimeMeasCount;
            if (loader.ConfigurationTableLoadInfo.IsNumOfValuesByte)
            {
                oneTimeMeasCount = binaryReader.ReadByte();
            }
            else
            {
                oneTimeMeasCount = binaryReader.ReadUInt16();
            }

            // In archives with swapped counts, the slot read as the third category holds the
            // one-time measurement count, and the trailing word holds that category's count.
            // Swapping them here puts the counts into the order that the ValueCategory enum
            // indexes.
            if (loader.ConfigurationTableLoadInfo.IsSwappedNumValues)
            {
                //Swap the one time measurements count as they are stored in different order in the archive than in the end array
                int tmp;
                tmp = numValuesCat[2];
                numValuesCat[2] = oneTimeMeasCount;
                oneTimeMeasCount = tmp;
            }

            //Determine length of array of values in categories
            int[] lenValuesCat = new int[valueCategoriesCount];
            for (int index = 0; index < valueCategoriesCount; index++)
            {
                if (loader.ConfigurationTableLoadInfo.IsLenOfValuesDataByte)
                {
                    lenValuesCat[index] = binaryReader.ReadByte();
                }
                else
                {
                    lenValuesCat[index] = binaryReader.ReadUInt16();
                }
            }

            //Skip length of array of one time measurements values
            if (loader.ConfigurationTableLoadInfo.IsLenOfValuesDataByte)
            {
                // This skipped field still has to be consumed so that the following state lengths
                // are read from the right offset.
                binaryReader.ReadByte();
            }
            else
            {
                binaryReader.ReadUInt16();
            }

            //Determine length of arrays of values states
            int[] lenValueStatesCat = new int[3];
            // State arrays exist for only three categories, whatever valueCategoriesCount is.
            for (int index = 0; index < 3; index++)
            {
                if (loader.ConfigurationTableLoadInfo.IsLenOfValueStatesDataByte)
                {
                    lenValueStatesCat[index] = binaryReader.ReadByte();
                }
                else
                {
                    lenValueStatesCat[index] = binaryReader.ReadUInt16();
                }
            }

            //Skip length of array of one time measurements values states
            if (loader.ConfigurationTableLoadInfo.IsLenOfValueStatesDataByte)
            {
                binaryReader.ReadByte();
            }
            else
            {
                binaryReader.ReadUInt16();
            }

            //Determine periods length
            int[] periods = new int[3];
            for (int index = 0; index < 3; index++)
            {
                periods[index] = binaryReader.ReadUInt16();
            }


            ValueDescriptionCollection result = new ValueDescriptionCollection(loadedConfiguration);
            result.SetPeriods(periods);

            //Determine pointer to values descriptions position
            uint descrValuesPtr;
            uint valuesDataOffset;
            // The table's address width decides whether both pointers are 16 or 32 bits. Reading
            // the wrong width shifts the second pointer.
            if (loader.ConfigurationTableLoadInfo.AreAllAddresses32Bit)
            {
                descrValuesPtr = binaryReader.ReadUInt32();
                valuesDataOffset = binaryReader.ReadUInt32();
            }
            else
            {
                descrValuesPtr = binaryReader.ReadUInt16();
                valuesDataOffset = binaryReader.ReadUInt16();
            }

            //Position archive to first word of value numbers
            binaryReader.BaseStream.Position = descrValuesPtr;

            //Load value category numbers
            ValueCategory category = 0;
            int numValuesInThisCategory = 0;
            // The first pass reads only the 16-bit numbers and assigns categories. Descriptions
            // are read in a second pass from a separate offset, in the same order, so
            // result[index] lines up with each entry.
            for (int index = 0; index < numValues; index++)
            {
                // A while rather than an if skips categories whose count is zero. Example: counts
                // {2, 0, 3} give indices 0 and 1 in category 0, then move straight on to category
                // 2. If the counts sum to numValues, the category never runs past the array.
                while (numValuesInThisCategory >= numValuesCat[(int)category])
                {
                    category++;
                    numValuesInThisCategory = 0;
                }
                numValuesInThisCategory++;

                ValueDescription valueDescription =
                    new ValueDescription
                    {
                        Number = binaryReader.ReadUInt16(),
                        Category = category
                    };
                result.Add(valueDescription);
            }

            //Position archive to position where value descriptions starts
            binaryReader.BaseStream.Position = valuesDataOffset;

            //Load value data description
            for (int index = 0; index < numValues; index++)
            {
                ValueDescription value = result[index];

                loader.LoadValueDescriptionFromStream(value, index, binaryReader);

                //Determine data and state index in category by offset by category
                int subOffset, subStateOffset;
                // DataIndex is global across the concatenated data arrays, so each category
                // subtracts the lengths of the arrays stored before it. Example: lengths {10, 20,
                // 30} put a OneTime value with DataIndex 65 at 65 - 60 = 5. OneTime values
                // have no state array, so their state offset stays 0.
                switch (value.Category)
                {
                    case ValueCategory.Second:
                        subOffset = lenValuesCat[0];
                        subStateOffset = lenValueStatesCat[0];
                        break;
                    case ValueCategory.Third:
                        subOffset = lenValuesCat[0] + lenValuesCat[1];
                        subStateOffset = lenValueStatesCat[0] + lenValueStatesCat[1];
                        break;
                    case ValueCategory.OneTime:
                        subOffset = lenValuesCat[0] + lenValuesCat[1] + lenValuesCat[2];
                        subStateOffset = 0;
                        break;
                    default:
                        subOffset = 0;
                        subStateOffset = 0;
                        break;
                }

                // This must run after LoadValueDescriptionFromStream, because DataIndex and
                // StateIndex are filled in by that call.
                value.DataIndexInCategory = value.DataIndex - subOffset;
                if (value.StateIndex != null)
                {
                    value.StateIndexInCategory = value.StateIndex - subStateOffset;
                }
            }

            return result;
        }

        /// <summary>
        /// Loads parameters from stream in common way. Can be overridden in derived class.
        /// </summary>
        public static ParameterDescriptionCollection CommonLoadParametersFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            ConfigurationTableLoadInfo currentLoadInfo = loader.ConfigurationTableLoadInfo;

            binaryReader.BaseStream.Position = currentLoadInfo.NumParametersCatPOffset;   //archive rewind to #parameters categories
            int[] numParametersCat = new int[2];
            int numPars = 0;
            for (int index = 0; index < 2; index++)
            {
                numParametersCat[index] = binaryReader.ReadUInt16();
                numPars += numParametersCat[index];
            }
            // The one-time parameter count and its array length are skipped but must still be read
            // to keep the stream aligned.
            binaryReader.ReadUInt16();  //skip num of OT par
            int[] lenParametersCat = new int[2];
            for (int index = 0; index < 2; index++)
            {
                lenParametersCat[index] = binaryReader.ReadUInt16();
            }
            binaryReader.ReadUInt16();  //skip len of OTPars array

            ParameterDescriptionCollection result = new ParameterDescriptionCollection(loadedConfiguration);

            uint descrParsPtr;
            uint parsDataOffset;
            if (loader.ConfigurationTableLoadInfo.AreAllAddresses32Bit)
            {
                descrParsPtr = binaryReader.ReadUInt32();       //pointer to parameters descriptions position
                parsDataOffset = binaryReader.ReadUInt32();     //pointer to parameters data offset
            }
            else
            {
                descrParsPtr = binaryReader.ReadUInt16();       //pointer to parameters descriptions position
                parsDataOffset = binaryReader.ReadUInt16();     //pointer to parameters data offset
            }

            binaryReader.BaseStream.Position = descrParsPtr;  //archive rewind to position of first word of par numbers
            ParameterCategory category = 0;
            int numParsInThisCategory = 0;
            for (int index = 0; index < numPars; index++)        //Load parameters numbers
            {
                // As with values, empty categories are skipped. With only two categories, counts
                // that sum to numPars keep the category index in range.
                while (numParsInThisCategory >= numParametersCat[(int)category])
                {
                    category++;
                    numParsInThisCategory = 0;
                }
                numParsInThisCategory++;
                ParameterDescription parameterDescr =
                    new ParameterDescription
                    {
                        Number = binaryReader.ReadUInt16(),
                        Category = category
                    };

                result.Add(parameterDescr);
            }

            binaryReader.BaseStream.Position = parsDataOffset;    //archive rewind to position of first byte of data description
            for (int index = 0; index < numPars; index++)        //Load parameters numbers
            {
                ParameterDescription parameter = result[index];

                loader.LoadParameterDescriptionFromStream(binaryReader, parameter, index);

                //Determine data index in category by offset by category
                int subOffset;
                switch (parameter.Category)
                {
                    // Only R data follows another category's array, so its index is
                    // shifted by the length of the first array. Example: a first length of 40 puts
                    // DataIndex 45 at 5.
                    case ParameterCategory.R:
                        subOffset = lenParametersCat[0];
                        break;
                    default:
                        subOffset = 0;
                        break;
                }
                parameter.DataIndexInCategory = parameter.DataIndex - subOffset;
            }

            return result;

        }

        /// <summary>
        /// Loads groups from stream in common way. Can be overridden in derived class.
        /// </summary>
        public static GroupDescriptionCollection CommonLoadGroupsFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            ConfigurationTableLoadInfo currentLoadInfo = loader.ConfigurationTableLoadInfo;

            binaryReader.BaseStream.Position = currentLoadInfo.NumGroupsOffset; //archive rewind to #groups
            int numGroups;
            if (currentLoadInfo.IsNumOfGroupsByte)
            {
                numGroups = binaryReader.ReadByte();
            }
            else
            {
                numGroups = binaryReader.ReadUInt16();
            }
            binaryReader.BaseStream.Position = currentLoadInfo.DescrGroupsItemOffset;     //archive rewind to pointer to groups descriptions position

            uint descrGroupPtr;
            if (currentLoadInfo.AreAllAddresses32Bit)
            {
                descrGroupPtr = binaryReader.ReadUInt32();
            }
            else
            {
                descrGroupPtr = binaryReader.ReadUInt16();
            }

            GroupDescriptionCollection result = new GroupDescriptionCollection(loadedConfiguration);

            //Load group descriptions
            binaryReader.BaseStream.Position = descrGroupPtr;     //archive rewind to position of first byte of group
            for (int index = 0; index < numGroups; index++)
            {
                GroupDescription group = new GroupDescription();
                loader.LoadGroupDescriptionFromStream(binaryReader, group, index, loadedConfiguration);
                result.Add(group);
            }

            return result;
        }

        /// <summary>
        /// Loads group description from stream in common way. Can be overridden in derived class.
        /// </summary>
        public static void CommonLoadGroupDescriptionFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, GroupDescription group, ConfigurationTableTerminal loadedConfiguration)
        {
            int numCO = binaryReader.ReadByte();
            UInt64 val = binaryReader.ReadByte();
            // The low 4 bits of the flag byte form the group mask, and bit 4 carries the external
            // invisibility flag.
            int mask = val.GetUInt16(0, 4); //skip last 4 bits

            bool isInvisible = val.GetBit(4); //first bit of high bute = isInvisibleExternally


            // A single word packs the name index in bits 0-10, which allows up to 2048 names, and
            // the contents identification in bits 11-13.
            val = binaryReader.ReadUInt16(); //load nameindex (lower 11 bits) and contents identification (next 3 bits)
            int nameIndex = (int)val.GetUInt16(0, 11);
            int contentsIdentification = (int)val.GetUInt16(11, 3);

            IName nameDescr = loader.InternalGetNameReference(NamesCategory.Names, nameIndex);

            group.Mask = mask;
            group.IsInvisibleExternal = isInvisible;
            group.ContentsIdentification = contentsIdentification;
            group.NameDescription = nameDescr;

            // The pointer to the item words is always 16 bits, whatever AreAllAddresses32Bit says.
            // The position after it is saved because the next group entry starts there, and it is
            // restored after the loop.
            uint comObjPtr = binaryReader.ReadUInt16();
            long groupEntryPos = binaryReader.BaseStream.Position;
            binaryReader.BaseStream.Position = comObjPtr;  //Position to words defining group
            for (int coIndex = 0; coIndex < numCO; coIndex++)    //Load words defining group
            {
                val = binaryReader.ReadUInt16();
                // Each item word holds an 11-bit index, a 4-bit mask in bits 11-14, and bit 15
                // choosing parameter (set) or value (clear).
                int coNumber = (int)val.GetUInt16(0, 11);
                int coMask;
                if (!loader.ConfigurationTableLoadInfo.IsSupportedMaskForComObjectInGroup)
                {
                    coMask = 0;
                }
                else
                {
                    coMask = val.GetUInt16(11, 4); //get high 4 bits
                }

                // The group mask read earlier is overwritten here and not used again; each item
                // gets its own mask, which is 0 when the table has no per-item masks.
                mask = coMask;
                bool isParameter = val.GetBit(15);

                GroupItemDescription groupItem = new GroupItemDescription();
                if (isParameter)
                {
                    // Items store a lookup delegate and an index instead of the object itself, so
                    // they can be resolved after all values and parameters are loaded.
                    groupItem.SetComObject(loader.ConfigurationTableDelegates.FindParameterByIndexDelegate, coNumber);
                }
                else
                {
                    groupItem.SetComObject(loader.ConfigurationTableDelegates.FindValueByIndexDelegate, coNumber);
                }

                groupItem.Mask = mask;

                group.Add(groupItem);
            }
            binaryReader.BaseStream.Position = groupEntryPos;
        }

        /// <summary>
        /// Loads history from stream in common way. Can be overridden in derived class.
        /// </summary>
        public static HistoryDescriptionCollection CommonLoadHistoryFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            ConfigurationTableLoadInfo currentLoadInfo = loader.ConfigurationTableLoadInfo;

            binaryReader.BaseStream.Position = currentLoadInfo.NumHistFieldsOffset;   //archive rewind to #historyfields
            int numHistItemsInt;
            if (currentLoadInfo.IsNumHistFieldsByte)
            {
                numHistItemsInt = binaryReader.ReadByte();
            }
            else
            {
                numHistItemsInt = binaryReader.ReadUInt16();
            }

            // The field-count word has the same width as the item count and is skipped, but it
            // must be consumed because the 16-bit descriptor pointer follows it.
            if (currentLoadInfo.IsNumHistFieldsByte)
            {
                binaryReader.ReadByte();    //skip number of fields in struct
            }
            else
            {
                binaryReader.ReadUInt16();    //skip number of fields in struct
            }
            uint descrHistPtr = binaryReader.ReadUInt16();    //pointer to history descriptions position

            HistoryDescriptionCollection result = new HistoryDescriptionCollection(loadedConfiguration);

            binaryReader.BaseStream.Position = descrHistPtr;    //archive rewind to position of first byte of struct HistoryFieldType
            for (int index = 0; index < numHistItemsInt; index++)
            {
                HistoryDescriptionItem histItem = new HistoryDescriptionItem();
                loader.LoadHistoryItemDescriptionFromStream(loader, binaryReader, currentLoadInfo, index, histItem);
                result.Add(histItem);
            }

            //Load time stamp type
            result.TimeStampType = loader.LoadHistoryTimeStampTypeFromStream(binaryReader, loadedConfiguration);

            return result;
        }

        /// <summary>
        /// Sets history item. Can be overridden in derived class.
        /// </summary>
        public static void CommonSetHistItem(this ConfigurationTableLoader loader, HistoryDescriptionItem histItem, int valIndex, int dataIndex, int nameIndex)
        {
            histItem.DataIndex = dataIndex;

            IName nameDescr = loader.InternalGetNameReference(loader.ConfigurationTableLoadInfo.CategoryForHistoryNames, nameIndex);

            histItem.NameDescription = nameDescr;

            histItem.SetComObject(loader.ConfigurationTableDelegates.FindValueByIndexDelegate, valIndex);
        }

        /// <summary>
        /// Loads commands from stream in common way. Must be overridden in derived class.
        /// </summary>
        public static CommandDescriptionCollection CommonLoadCommandsFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            ConfigurationTableLoadInfo currentLoadInfo = loader.ConfigurationTableLoadInfo;

            binaryReader.BaseStream.Position = currentLoadInfo.NumCommandsOffset;    //archive rewind #commands
            int numCommCmd = binaryReader.ReadUInt16();
            uint descrCmdPtr = binaryReader.ReadUInt16();     //pointer to commands descriptions (#details)

            CommandDescriptionCollection result = new CommandDescriptionCollection(loadedConfiguration);

            //Load command descriptions
            binaryReader.BaseStream.Position = descrCmdPtr;   //rewind to position of first struct
            for (int index = 0; index < numCommCmd; index++)
            {
                CommandDescription command = new CommandDescription();
                loader.LoadCommandDescriptionFromStream(binaryReader, index, command);
                result.Add(command);
            }

            return result;
        }

        /// <summary>
        /// Loads command description from stream in common way. Can be overridden in derived class.
        /// </summary>
        public static void CommonLoadCommandDescriptionFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, int cmdIndex, CommandDescription command)
        {
            int bitNumber = binaryReader.ReadByte();    //bit number

            ushort shortValue = binaryReader.ReadByte();
            int coAccessLevel;

            switch (loader.ConfigurationTableLoadInfo.SupportedAccessMode)
            {
                case AccessMode.PasswordLevels:
                    // The access field is 2 bits wide for password levels and 3 bits for access
                    // groups. Any other mode gives level 0.
                    coAccessLevel = (int)BitsOperator.GetUInt16(shortValue, 0, 2);   //upper 6 bits don't contain any info
                    break;
                case AccessMode.AccessGroups:
                    coAccessLevel = (int)BitsOperator.GetUInt16(shortValue, 0, 3);   //upper 5 bits don't contain any info
                    break;
                default:
                    coAccessLevel = 0;
                    break;
            }

            // Command names are looked up by the command's position, not by its bit number.
            int nameIndex = cmdIndex;
            CommandName name = loader.InternalGetNameReference(NamesCategory.Commands, nameIndex) as CommandName;

            command.Number = bitNumber;
            command.SetAccess(coAccessLevel);

            // A missing or non-command name leaves the command without a name or a statistic
            // value, because the statistic is found through the name's object number.
            if (name != null)
            {
                command.NameDescription = name;
                command.SetStatisticValue(loader.ConfigurationTableDelegates.FindValueByComObjNumberDelegate, name.ComObjNumber);
            }
        }

        /// <summary>
        /// Loads languages from stream in common way. Can be overridden in derived class.
        /// </summary>
        public static LanguageDescriptionCollection CommonLoadLanguagesFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader)
        {
            ConfigurationTableLoadInfo currentLoadInfo = loader.ConfigurationTableLoadInfo;

            binaryReader.BaseStream.Position = currentLoadInfo.NumLanguagesOffset;   //archive rewind to pointer to union display types
            int numLang = binaryReader.ReadByte();
            binaryReader.BaseStream.Position = currentLoadInfo.DescrLangOffset;     //archive rewind to pointer to langauges descriptions position
            int langDescPtr = binaryReader.ReadUInt16();

            LanguageDescriptionCollection result = new LanguageDescriptionCollection(null);

            for (int index = 0; index < numLang; index++)
            {
                uint nameLength = currentLoadInfo.LangNameMaxLength;
                // Each language entry is found directly from a fixed item length, so the reads
                // inside one entry never drift into the next. Example: a pointer of 0x100 and a
                // length of 16 put index 2 at 0x120.
                binaryReader.BaseStream.Position = langDescPtr + currentLoadInfo.DescrLangItemLength * index;
                string langName = binaryReader.ReadStringNullTerminated((int)nameLength, Encoding.ASCII);

                uint teerm = binaryReader.ReadUInt32();   //TEERM
                byte lcid = binaryReader.ReadByte();       //codepage/lcid
                byte langUnicode = binaryReader.ReadByte();    //Lang_unicode with ids in the HC-141, HC-142, HC-281, HC-282-E3
                // Bit 7 of this byte selects the 24-hour format; when it is clear, the 12-hour
                // format is used.
                bool displayFormat = (BitsOperator.GetBit(langUnicode, 7)); //first bit ... 24 hour format in the language

                LanguageDescription langDescr =
                    new LanguageDescription
                    {
                        Name = langName,
                        Identification = teerm,
                        CodePage = lcid,
                        DateTimeFormat = displayFormat ? LocalSettings.TimeFormat24Hour : LocalSettings.TimeFormat12Hour
                    };
                result.Add(langDescr);
            }

            return result;
        }

        /// <summary>
        /// Loads diagnostic codes from stream in common way. Can be overriden in derived class.
        /// </summary>
        public static DiagnosticCodeDescriptionCollection CommonLoadDiagnosticCodesFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            ConfigurationTableLoadInfo currentLoadInfo = loader.ConfigurationTableLoadInfo;

            // Tables with a subtables directory keep their diagnostic codes in a subtable, and
            // older tables keep them in a flat array.
            if (currentLoadInfo.SubtablesOffset == null)
            {
                return loader.CommonLoadDiagnosticCodesTableFromStream(binaryReader, loadedConfiguration);
            }
            else
            {
                return loader.CommonLoadDiagnosticCodesSubtableFromStream(binaryReader, loadedConfiguration, currentLoadInfo.SubtablesOffset.Value);
            }
        }

        /// <summary>
        /// Load ECU units from stream in common way. Can be overridden in derived class.
        /// </summary>
        /// <param name="loader">Provides configuration table load info and other stuff determining how configuration will be loaded.</param>
        /// <param name="binaryReader">Used to read data from a stream of configuration table.</param>
        /// <param name="loadedConfiguration">Gives access to obtain references in loading data, must not be null. During the run, it contains at least supported names  and <see cref="IValueDescriptionCollection"/>, <see cref="IParameterDescriptionCollection"/> are being added iteratively.</param>
        /// <returns>Configuration table data or null if loading data is inappropriate. Never returns the <i>null</i> if any value has been loaded.</returns>
        public static EcuUnitDescriptionCollection CommonLoadEcuUnitsFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            var subtablesOffset = loader.ConfigurationTableLoadInfo.SubtablesOffset;
            var ecuUnitOffset = loader.ConfigurationTableLoadInfo.EcuUnitCodeOffset;
            var ecuUnitIgnoreLampsOffset = loader.ConfigurationTableLoadInfo.EcuUnitIgnoreLampsOffset;

            if (subtablesOffset.HasValue)
            {
                return (EcuUnitDescriptionCollection)loader.LoadDataFromSubtable(binaryReader, loadedConfiguration, subtablesOffset.Value, SubtableType.EcuUnitDescriptor, (reader, configuration) => new EcuUnitLoader(reader, configuration));
            }
            else if (ecuUnitOffset.HasValue && ecuUnitIgnoreLampsOffset.HasValue)
            {
                //Store the position because we're going to do some mess with streams
                return PerformAndRestoreStreamPositionAfterwards<EcuUnitDescriptionCollection>(binaryReader, () =>
                {
                    binaryReader.Position = ecuUnitOffset.Value;
                    var fileId = binaryReader.ReadUInt16();
                    
                    // A file ID of 0 means there is no ECU unit, so null is returned rather than
                    // an empty collection.
                    if (fileId == 0)
                    {
                        //If the ECU code is not supported, there is no EcuUnit at all
                        return null;
                    }

                    // The reads must follow the structure order: tool table byte, version word and
                    // byte, then two words for the application version.
                    var toolTable = binaryReader.ReadByte(); //Fortunately, ToolTable is the first byte of ListFileVersion structure, so it doesn't raise any issues we have 2 bytes to read separately here
                    var toolTableVersion = new ApplicationVersion(binaryReader.ReadUInt16(), binaryReader.ReadByte());
                    var applicationVersion = new ApplicationVersion(binaryReader.ReadUInt16(), binaryReader.ReadUInt16());

                    binaryReader.Position = ecuUnitIgnoreLampsOffset.Value;
                    // Only bit 0 of the lamp byte is used.
                    var ignoreLampsInEcuUnit = BitsOperator.GetBit(binaryReader.ReadByte(), 0); //Only the lowest bit contains source info about lamps, other bits are unused (according to spec)
                    var ecuUnitDescription = new EcuUnitDescription(fileId, new EcuListDetails(toolTable, toolTableVersion), applicationVersion, ignoreLampsInEcuUnit);
                    return new EcuUnitDescriptionCollection(loadedConfiguration) { ecuUnitDescription };
                });
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Loads screen templates from stream in common way. Can be overriden in derived class.
        /// </summary>
        public static ScreenTemplateDescriptionCollection CommonLoadScreenTemplatesFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            var numScreenTemplatesOffset = loader.ConfigurationTableLoadInfo.NumScreenTemplatesOffset;
            var descrScreenTemplatesOffset = loader.ConfigurationTableLoadInfo.ScreenTemplatesTableOffset;
            var areAllAddress32Bit = loader.ConfigurationTableLoadInfo.AreAllAddresses32Bit;

            // Set not supported if one of the necessary offsets is null
            if (numScreenTemplatesOffset == null || descrScreenTemplatesOffset == null)
            {
                return null;
            }

            var result = new ScreenTemplateDescriptionCollection(loadedConfiguration);

            //Determine count of items
            binaryReader.Position = numScreenTemplatesOffset.Value;
            byte numTemplates = binaryReader.ReadByte();

            //Determine position of descriptions
            binaryReader.Position = descrScreenTemplatesOffset.Value;
            uint descrPtr = areAllAddress32Bit ? binaryReader.ReadUInt32() : (uint)binaryReader.ReadUInt16();

            //Position to first item
            binaryReader.Position = descrPtr;

            for (int templIndex = 0; templIndex < numTemplates; templIndex++)
            {
                // TerminalCode
                byte terminalCode = binaryReader.ReadByte();

                // Display Code
                byte displayCode = binaryReader.ReadByte();

                // Font Segments
                ushort fontSegments = binaryReader.ReadUInt16();

                //Descr DataLength
                ushort dataLength = binaryReader.ReadUInt16();

                //Descr DataPtr
                uint dataPtr = binaryReader.ReadUInt32();

                // Store position
                var currentPos = binaryReader.Position;

                //Goto data position
                binaryReader.Position = dataPtr;

                //Load data
                byte[] data = binaryReader.ReadBytes(dataLength, false);

                //Restore position
                binaryReader.Position = currentPos;

                ScreenTemplateDescription templateDescr =
                    new ScreenTemplateDescription()
                    {
                        TerminalCode = terminalCode,
                        DisplayCode = displayCode,
                        FontSegments = fontSegments,
                        Description = data,
                    };

                result.Add(templateDescr);

            }

            return result;
        }

        /// <summary>
        /// Load extension modules from stream in common way. Can be overridden in derived class.
        /// </summary>
        /// <param name="loader">Provides configuration table load info and other stuff determining how configuration will be loaded.</param>
        /// <param name="binaryReader">Used to read data from a stream of configuration table.</param>
        /// <param name="loadedConfiguration">Gives access to obtain references in loading data, must not be <i>null</i>.</param>
        /// <returns>Loaded extension module descriptions or <i>null</i> if loading data is inappropriate. Never returns the <i>null</i> if any value has been loaded.</returns>
        public static ExtensionModuleDescriptionCollection CommonLoadExtensionModulesFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            var numOffset = loader.ConfigurationTableLoadInfo.NumExtensionModuleOffset;
            var descrOffset = loader.ConfigurationTableLoadInfo.DescrExtensionModulesOffset;

            // Set not supported if one of the necessary offsets is null
            if (numOffset == null || descrOffset == null)
            {
                return null;
            }

            //Determine count of items
            binaryReader.Position = numOffset.Value;
            // The offset variable is reused to hold the count read from it. From here on it is the
            // loop bound, not a position.
            numOffset = binaryReader.ReadUInt16();

            //Goto array descriptor
            binaryReader.Position = descrOffset.Value;

            //Goto array itself
            binaryReader.Position = binaryReader.ReadInt32();

            //Load items from stream
            var result = new ExtensionModuleDescriptionCollection(loadedConfiguration);

            for (int i = 0; i < numOffset; i++)
            {
                var item = new ExtensionModuleDescription();

                item.Code = binaryReader.ReadByte();
                item.NameDescription = loader.InternalGetNameReference(NamesCategory.ExtensionModulesNames, i);

                //Skip Reserved
                binaryReader.ReadByte();

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Sets the names for the bits in <paramref name="value"/> from the <paramref name="binaryReader"/> according to the actual length of the variable and optionally mask to "reduce" the names collection.
        /// </summary>
        /// <param name="loader">Provides configuration table load info and other stuff determining how configuration will be loaded.</param>
        /// <param name="binaryReader">Represents reader of the given configuration table. Used to read offsets and lengths.</param>
        /// <param name="value">The value description to set its bit names.</param>
        /// <param name="bitNameIndex">Index of the first bit name in array of all bit names.</param>
        /// <param name="bitMask">Optional mask describing which bit names shall remain. If specified, its other significant bits are ignored. How this mask is applied depends on <see cref="ConfigurationTableLoadInfo.IsSupportedMaskForBitNames"/>.</param>
        /// <param name="nameIndex">Index to presentation name in the <paramref name="loader"/> to get the structure of the bit determined by the DataLength in the end.</param>
        /// <param name="valueName">Presentation name for usage in common naming. Can be <i>null</i>.</param>
        public static void SetBitNames(this ConfigurationTableLoader loader, BinaryReader binaryReader, ValueDescription value, int? bitNameIndex, int? bitMask, int nameIndex, IName valueName)
        {
            if (DataTypeDescription.IsBinaryDataType(value.DataTypeIdentifier))
            {
                //Fill the list of datanames with bit names stored in actDataNames
                var dataNames = new NameDescriptionCollection();
                // One name slot is allowed per bit. Example: a DataLength of 2 gives 16 bits.
                int numBits = 8 * value.DataLength;
                if (bitNameIndex != null)   //if no data names presents, new data with bits numbers are prepared instead
                {
                    //Add only N names to the collection, where N is minimum of: number of bits in the value and highest bit in the mask + 1
                    int bitNamesCollectionLength = numBits;
                    if (bitMask != null)
                    {
                        // A mask limits the names to its highest set bit plus 1. Example: mask
                        // 0x0005 has its highest bit at 2, so at most 3 names are kept.
                        bitNamesCollectionLength = Math.Min(bitNamesCollectionLength, 1 + BitsOperator.GetHighestBit((ulong)bitMask));
                    }

                    for (int bitInd = 0; bitInd < bitNamesCollectionLength; bitInd++)
                    {
                        var realIndex = loader.GetRealBitNameIndex(binaryReader, bitNameIndex.Value + bitInd);

                        IName bitName = loader.InternalGetNameReference(NamesCategory.Names, realIndex);

                        // Without a mask, the first empty name ends the list. With a mask, empty
                        // names are kept so that bit positions stay aligned with the mask.
                        if (bitName == null || (bitName.Name.Equals("") && bitMask == null))  //if the name is empty, the next names is probably not in use
                        {
                            break;  //names ended, finish the loading of names
                        }
                        dataNames.Add(bitName);
                    }
                }

                if (dataNames.Count == 0 && valueName != null)
                {
                    //there exist no bit names, lets create new bit names like this: "<valueName> <n>"
                    bitNameIndex = null;    //set this to null, to pass this information further that the names are not read from archive, but they are created here

                    for (int bitIndex = 0; bitIndex < numBits; bitIndex++)
                    {
                        // Generated names are 1-based: bit 0 becomes "<name> 1" in every language
                        // of the value name.
                        var dNames = valueName.NameCollection.Select(item => string.Format("{0} {1}", item, bitIndex + 1)).ToList();
                        dataNames.Add(new NameDescription(dNames, loader.ConfigurationTableDelegates.GetTerminalSettingsDelegate));
                    }
                }
                value.SetBitNames(dataNames, bitNameIndex != null);
            }
        }

        /// <summary>
        /// Gets the real index of the bit name, if <see cref="ConfigurationTableLoadInfo.IsSupportedBitNamesVector" /> is supported, current position of the stream of the archive is modified (and then restored back afterwards).
        /// </summary>
        /// <param name="loader">Loader.</param>
        /// <param name="binaryReader">Represents reader of the given configuration table.</param>
        /// <param name="bitNameIndex">Index of the bit name in case <see cref="ConfigurationTableLoadInfo.IsSupportedBitNamesVector" /> is not supported; index of the bit name vector in case it is supported.</param>
        /// <returns>Real index of the bit name.</returns>
        public static int GetRealBitNameIndex(this ConfigurationTableLoader loader, BinaryReader binaryReader, int bitNameIndex)
        {
            if (loader.ConfigurationTableLoadInfo.IsSupportedBitNamesVector)
            {
                return PerformAndRestoreStreamPositionAfterwards<ushort>(
                    binaryReader,
                    () =>
                    {
                        binaryReader.BaseStream.Position = loader.ConfigurationTableLoadInfo.BitNamesVectorOffset;
                        long entryOffset = binaryReader.ReadUInt32();
                        // With a vector, the index picks a 16-bit entry in the vector, and that
                        // entry holds the real name index. The position is restored afterwards so
                        // the caller's sequential reads are not disturbed.
                        binaryReader.BaseStream.Position = entryOffset + 2 * bitNameIndex;
                        return binaryReader.ReadUInt16();
                    });
            }
            else
            {
                return bitNameIndex;
            }
        }

        /// <summary>
        /// Sets the prefix names for the bits in <paramref name="value"/> from the <paramref name="binaryReader"/> according to the actual length of the variable and optionally mask to "reduce" the names collection if supported.
        /// </summary>
        /// <param name="loader">Provides configuration table load info and other stuff determining how configuration will be loaded.</param>
        /// <param name="binaryReader">Represents reader of the given configuration table. Used to read prefixes data.</param>
        /// <param name="value">The value description to set its bit prefixes.</param>
        /// <param name="valIndex">index of the value in array of all values, identifies the entry in the archive to get the array that contains the indecies of names used as prefixes.</param>
        public static void CommonSetBitPrefixNames(this ConfigurationTableLoader loader, BinaryReader binaryReader, ValueDescription value, int valIndex)
        {
            if (loader.ConfigurationTableLoadInfo.IsSupportedBitPrefix)
            {
                PerformAndRestoreStreamPositionAfterwards(binaryReader, () =>
                {
                    binaryReader.BaseStream.Position = loader.ConfigurationTableLoadInfo.NumPrefixBinValsOffset; //archive rewind to #variables without display name for binflag in config
                    int numOfItems = binaryReader.ReadByte();    //load #variables which are without display name for binflag

                    long entryOffset;
                    if (loader.ConfigurationTableLoadInfo.AreAllAddresses32Bit)
                    {
                        entryOffset = binaryReader.ReadUInt32(); //get position of words defining list of variables without display name
                    }
                    else
                    {
                        entryOffset = binaryReader.ReadUInt16(); //get position of words defining list of variables without display name
                    }

                    binaryReader.BaseStream.Position = entryOffset;  //rewind archive to position of list of variables with display name for binflag in config
                    // The list is searched linearly for the entry whose 11-bit number matches
                    // valIndex. If there is no match, the prefix names are left unchanged.
                    for (int i = 0; i < numOfItems; i++)    //in loop ...
                    {
                        int shortValue = binaryReader.ReadUInt16();     //read variable number (lower 11 bits)
                        int valNum = BitsOperator.GetUInt16((ulong)shortValue, 0, 11); //get real valnum (11 bits are defined...)

                        ulong realVal;
                        if (loader.ConfigurationTableLoadInfo.IsSupportedBitPrefixesFor32BitValue)
                        {
                            // The width of the bit field must still be read for entries that do
                            // not match, so the next entry starts at the right place.
                            realVal = binaryReader.ReadUInt64();            //read bits indexes
                        }
                        else
                        {
                            realVal = binaryReader.ReadUInt16();            //read bits indexes
                        }

                        if (valIndex == valNum)  //if this variable is with named bits
                        {
                            NameDescriptionCollection names = new NameDescriptionCollection();

                            for (int bitNo = 0; bitNo < value.BitNames.Count; bitNo++)    //count number of bits ... load from archive then indexes into prefixes and read prefixes
                            {
                                // Each bit uses 2 bits of the field to choose one of four
                                // prefixes. A 16-bit field covers 8 bits and a 64-bit field covers
                                // 32. This must run after SetBitNames, because the count comes
                                // from BitNames.
                                int nameIdx = realVal.GetUInt16(bitNo * 2, 2);    //get 2 bits
                                IName nameDescr = loader.InternalGetNameReference(NamesCategory.BitPrefixes, nameIdx);
                                names.Add(nameDescr);
                            }
                            value.SetBitPrefixNames(names);
                            return;   //we have values and names, we can finish the loop
                        }
                    }
                });
            }
            else
            {
                value.SetBitPrefixNames(null);
            }
        }

        /// <summary>
        /// Sets the string list items for <paramref name="comObject"/>. No further configuration can be determined for the list, so it has to be preloaded according to low and high limits..
        /// </summary>
        /// <param name="loader">Used to load names information.</param>
        /// <param name="comObject">The object to set list items to.</param>
        /// <param name="lowLimit">Low limit for setting the list.</param>
        /// <param name="highLimit">High limit for setting the list.</param>
        public static void SetStringListItems(this ConfigurationTableLoader loader, ComObjectDescription comObject, int lowLimit, int highLimit)
        {
            if (DataTypeDescription.IsStringListDataType(comObject.DataTypeIdentifier))
            {
                //Create list of items
                var names = new NameDescriptionCollection();
                for (int i = lowLimit; i <= highLimit; i++)
                {
                    IName name = loader.InternalGetNameReference(NamesCategory.Names, i);
                    names.Add(name);
                }

                comObject.SetStringListItems(names);
            }
        }

        /// <summary>
        /// Sets the values for the common attributes of <paramref name="value"/> from the input and from <paramref name="binaryReader"/> (<paramref name="bitNameIndex" /> and <paramref name="nameIndex" />).
        /// </summary>
        /// <param name="loader">Provides configuration table load info and other stuff determining how configuration will be loaded.</param>
        /// <param name="value">Value to set the attribute values to.</param>
        /// <param name="valueIndex">Index of the value in value collection.</param>
        /// <param name="dataIndex">Index to data table. -snip-</param>
        /// <param name="stateIndex">Index to the array of states identification in this variable.</param>
        /// <param name="dataType">Data type code. -snip-</param>
        /// <param name="decimalPlaces">Number of decimal places (for numeric data types).</param>
        /// <param name="isDomain">True if value is Domain data type (false in current CMP versions).</param>
        /// <param name="isStrList">True if value is list of strings (false in current CMP versions).</param>
        /// <param name="nameIndex">Index to name table. -snip-</param>
        /// <param name="dimIndex">Index to dimension table. -snip-</param>
        /// <param name="varLowLimit">True if low limit is variable.</param>
        /// <param name="lowLimit">Value of low limit.</param>
        /// <param name="varHighLimit">True if high limit is variable.</param>
        /// <param name="highLimit">Value of high limit.</param>
        /// <param name="bitNameIndex">Index to the bits name table. -snip-.</param>
        /// <param name="binaryReader">Represents reader of the given configuration table. Used to read adresses and lengths for setting bit names.</param>
        public static void SetValueCommonAttributes(
            this ConfigurationTableLoader loader,
            ValueDescription value,
            int valueIndex,
            int dataIndex,
            int stateIndex,
            byte dataType,
            int decimalPlaces,
            bool isDomain,
            bool isStrList,
            int nameIndex,
            int dimIndex,
            bool varLowLimit,
            int? lowLimit,
            bool varHighLimit,
            int? highLimit,
            int? bitNameIndex,
            BinaryReader binaryReader)
        {
            value.DataIndex = dataIndex;
            if (stateIndex != loader.ConfigurationTableLoadInfo.StateIndexForNoState)
            {
                value.StateIndex = stateIndex;
            }
            else
            {
                value.StateIndex = null;
            }
            value.SetDataType(dataType, decimalPlaces, isDomain, isStrList);
            value.NameDescription = loader.InternalGetNameReference(NamesCategory.Names, nameIndex);
            value.SetDimensionName(loader.InternalGetNameReference(NamesCategory.ValueDimensions, dimIndex));

            if (lowLimit != null && highLimit != null)
            {
                if (DataTypeDescription.IsSignedDataType(value.DataTypeIdentifier))
                {
                    if (!varLowLimit)
                    {
                        // For signed types, a fixed limit is stored as a 16-bit word, so casting
                        // through short restores the sign. Example: 0xFFFF becomes -1. Variable
                        // limits are parameter indices and must stay unsigned.
                        lowLimit = (short)lowLimit.Value;
                    }
                    if (!varHighLimit)
                    {
                        highLimit = (short)highLimit.Value;
                    }
                }
                value.SetLowLimit(lowLimit, varLowLimit, null, loader.ConfigurationTableDelegates.FindParameterByIndexDelegate);
                value.SetHighLimit(highLimit, varHighLimit, null, loader.ConfigurationTableDelegates.FindParameterByIndexDelegate);

                // String list items are preloaded for every name index from lowLimit to highLimit
                // inclusive, so they must be set after the signed cast above, or a negative limit
                // would change the range.
                loader.SetStringListItems(value, lowLimit.Value, highLimit.Value);
            }

            if (DataTypeDescription.IsBinaryDataType(value.DataTypeIdentifier))
            {
                int? bitMask;
                if (loader.ConfigurationTableLoadInfo.IsSupportedMaskForBitNames)
                {
                    // With bit-name masks supported, the mask is rebuilt from both limits: the
                    // upper half of highLimit is shifted down and OR-ed with lowLimit. Example:
                    // highLimit 0x00030000 and lowLimit 0x0004 give mask 0x0007. A null limit
                    // makes the mask null, so no reduction is applied.
                    bitMask = (highLimit >> 16) | lowLimit;
                }
                else
                {
                    bitMask = null;
                }
                loader.SetBitNames(binaryReader, value, bitNameIndex, bitMask, nameIndex, value.NameDescription);
                loader.SetBitPrefixNames(binaryReader, value, valueIndex);
            }
            value.SetNoConversion();
            // Only data type codes 0x04 and 0x07 mark a value as having expanded limits; every
            // other code clears the flag.
            value.IsExpandedLimits = dataType == 0x04 || dataType == 0x07;
        }

        /// <summary>
        /// Sets the values for the common attributes of <paramref name="parameter"/> from the input and from <paramref name="binaryReader"/> (<paramref name="bitNameIndex" /> and <paramref name="nameIndex" />).
        /// </summary>
        /// <param name="loader">Provides configuration table load info and other stuff determining how configuration will be loaded.</param>
        /// <param name="binaryReader">Used to read data from a stream of configuration table.</param>
        /// <param name="parameter">Parameter to set the attribute values to.</param>
        /// <param name="dataIndex">Index to data table. -snip-</param>
        /// <param name="dataType">Data type code. -snip-</param>
        /// <param name="decimalPlaces">Number of decimal places (for numeric data types).</param>
        /// <param name="domain">True if value is Domain data type (false in current CMP versions).</param>
        /// <param name="nameIndex">Index to name table. -snip-</param>
        /// <param name="dimIndex">Index to dimension table. -snip-</param>
        /// <param name="varLowLimit">True if low limit is variable.</param>
        /// <param name="lowLimit">Value of low limit.</param>
        /// <param name="varHighLimit">True if high limit is variable.</param>
        /// <param name="highLimit">Value of high limit.</param>
        /// <param name="strLowLimit">True if low limit is string.</param>
        /// <param name="strLimitIdx">Index to low limit name table (low limit on position, high limit on position+1). -snip-.</param>
        /// <param name="strHighLimit">True if high limit is string.</param>
        /// <param name="expandLimits">True if limits are expanded.</param>
        /// <param name="restore">True if parameter is restored.</param>
        /// <param name="synchronization">True if parameter is synchronized.</param>
        /// <param name="accessLevel">Parameter access level.</param>
        public static void SetParameterCommonAttributes(
            this ConfigurationTableLoader loader,
            BinaryReader binaryReader,
            ParameterDescription parameter,
            int dataIndex,
            byte dataType,
            int decimalPlaces,
            bool domain,
            int nameIndex,
            int dimIndex,
            bool varLowLimit,
            int lowLimit,
            bool varHighLimit,
            int highLimit,
            bool strLowLimit,
            int strLimitIdx,
            bool strHighLimit,
            bool expandLimits,
            bool restore,
            bool synchronization,
            int accessLevel
            )
        {
            parameter.DataIndex = dataIndex;
            parameter.SetDataType(dataType, decimalPlaces, domain, false);
            parameter.NameDescription = loader.InternalGetNameReference(loader.ConfigurationTableLoadInfo.CategoryForParameterNames, nameIndex);
            parameter.SetDimensionName(loader.InternalGetNameReference(NamesCategory.ValueDimensions, dimIndex));

            if (DataTypeDescription.IsSignedDataType(parameter.DataTypeIdentifier))
            {
                if (!varLowLimit)
                {
                    // Same sign restoration as for values: a fixed 16-bit limit such as 0xFFFE
                    // becomes -2, while variable limits keep their index value.
                    lowLimit = (short)lowLimit;
                }
                if (!varHighLimit)
                {
                    highLimit = (short)highLimit;
                }
            }

            IName strLowLimitName = strLowLimit ? loader.InternalGetNameReference(loader.ConfigurationTableLoadInfo.CategoryForParameterLimitNames, strLimitIdx) : null;
            parameter.SetLowLimit(lowLimit, varLowLimit, strLowLimitName, loader.ConfigurationTableDelegates.FindParameterByIndexDelegate);
            // A string high limit takes the name right after the low limit's, at strLimitIdx + 1.
            IName strHighLimitName = strHighLimit ? loader.InternalGetNameReference(loader.ConfigurationTableLoadInfo.CategoryForParameterLimitNames, strLimitIdx + 1) : null;
            parameter.SetHighLimit(highLimit, varHighLimit, strHighLimitName, loader.ConfigurationTableDelegates.FindParameterByIndexDelegate);

            loader.SetStringListItems(parameter, lowLimit, highLimit);
            parameter.IsExpandedLimits = expandLimits;
            parameter.IsRestored = restore;
            parameter.IsSynchronized = synchronization;
            parameter.SetAccess(accessLevel);
            parameter.SetNoConversion();
            // Advanced state, substitution and the default value are cleared here, so a derived
            // loader that supports them must set them after this call.
            parameter.IsAdvanced = null;
            parameter.SetNotSubstituted();
            parameter.DefaultValue = null;
            loader.SetParameterForceValueItems(binaryReader, parameter);
        }


        #region Internal helpers

        //WARNING: Only for internal use inside this module!!!
        internal static void CommonLoadHistoryItemDescriptionFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableLoadInfo configurationOffsets, int histIndex, HistoryDescriptionItem histItem)
        {
            int valIndex;
            int dataIndex;
            if (configurationOffsets.IsHistItemDescriptionWord)
            {
                // Word layout: value index in bits 0-9 and data index in bits 10-15. The two-word
                // layout instead uses 11 bits from the first word and 9 from the second.
                ulong buf = binaryReader.ReadUInt16();
                valIndex = buf.GetUInt16(0, 10);
                dataIndex = buf.GetUInt16(10, 6);
            }
            else
            {
                valIndex = BitsOperator.GetUInt16(binaryReader.ReadUInt16(), 0, 11);
                dataIndex = BitsOperator.GetUInt16(binaryReader.ReadUInt16(), 0, 9);
            }

            // The history item's position in the list is also used as its name index.
            loader.CommonSetHistItem(histItem, valIndex, dataIndex, histIndex);
        }

        //WARNING: Only for internal use inside this module!!!
        internal static TimeStampType CommonLoadHistoryTimeStampTypeFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            if (loader.ConfigurationTableLoadInfo.IsSupportedRunHoursTimeStampFlag)
            {
                return PerformAndRestoreStreamPositionAfterwards<TimeStampType>(
                    binaryReader,
                    () =>
                    {
                        binaryReader.BaseStream.Position = loader.ConfigurationTableLoadInfo.RunHoursTimeStampFlagOffset;
                        return BitsOperator.GetBit(binaryReader.ReadByte(), loader.ConfigurationTableLoadInfo.RunHoursTimeStampFlagBitIndex) ?
                            TimeStampType.RunHours :
                            TimeStampType.NotDetermined;
                    });
            }
            else if (loader.ConfigurationTableLoadInfo.IsRunHoursTimeStampFlagDeterminedByTimeComObject)
            {
                var timeComObject = loadedConfiguration.ValuesDescription.FindComObject(loader.ConfigurationTableLoadInfo.TimeComObjectNumber);
                // In tables where the time object decides the type, the absence of that object
                // means run hours are used; its presence leaves the type undetermined.
                return timeComObject != null ? TimeStampType.NotDetermined : TimeStampType.RunHours;
            }
            else
            {
                return loader.ConfigurationTableLoadInfo.DefaultTimeStampType;
            }
        }

        private static DiagnosticCodeDescriptionCollection CommonLoadDiagnosticCodesTableFromStream(this ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            ConfigurationTableLoadInfo currentLoadInfo = loader.ConfigurationTableLoadInfo;
            DiagnosticCodeDescriptionCollection result = new DiagnosticCodeDescriptionCollection(loadedConfiguration, loadedConfiguration.AllNamesCategories[NamesCategory.DiagnosticNames]);

            // Without a count offset, the collection returned is empty rather than null.
            if (currentLoadInfo.NumDiagNamesOffset != null)
            {
                binaryReader.BaseStream.Position = currentLoadInfo.NumDiagNamesOffset.Value;  //archive rewind to #diag names
                int numDiagNCns = binaryReader.ReadUInt16();
                int descrDiagNPtr = binaryReader.ReadUInt16();    //pointer to diag names descriptions

                binaryReader.BaseStream.Position = descrDiagNPtr;
                for (int index = 0; index < numDiagNCns; index++)
                {
                    // Each 32-bit code word packs: fault code in bits 0-18, source type in bits
                    // 19-21, Modbus bit in bits 22-27, and the next count in bits 28-31.
                    var sgn = binaryReader.ReadUInt32();
                    uint faultCode = BitsOperator.GetUInt32(sgn, 0, 19);
                    uint sourceType = BitsOperator.GetUInt32(sgn, 19, 3);
                    uint modbusBitNumber = BitsOperator.GetUInt32(sgn, 22, 6);
                    uint nextCount = BitsOperator.GetUInt32(sgn, 28, 4);

                    var errcode =
                        new DiagnosticCodeDescription
                        {
                            FaultCode = faultCode,
                            Kind = sourceType,
                            NextCount = nextCount,
                            ModbusBitPosition = modbusBitNumber
                        };
                    result.Add(errcode);
                }
            }

            return result;
        }

        private static DiagnosticCodeDescriptionCollection CommonLoadDiagnosticCodesSubtableFromStream(
            this ConfigurationTableLoader loader,
            BinaryReader binaryReader,
            ConfigurationTableTerminal loadedConfiguration,
            int subtablesOffset)
        {
            return (DiagnosticCodeDescriptionCollection)loader.LoadDataFromSubtable(
                binaryReader,
                loadedConfiguration,
                subtablesOffset,
                SubtableType.ExtendedErrorDescriptor,
                (reader, configuration) => new DiagnosticCodeLoader(reader, configuration)
                );
        }

        private static ISubtable LoadDataFromSubtable<TLoader>(
            this ConfigurationTableLoader loader,
            BinaryReader binaryReader,
            ConfigurationTableTerminal loadedConfiguration,
            int subtablesOffset,
            SubtableType subtableType,
            Func<BinaryReader, ConfigurationTableTerminal, TLoader> createSubtableLoaderFunc
            ) where TLoader : SubtableLoaderBase
        {
            return PerformAndRestoreStreamPositionAfterwards(
                    binaryReader,
                    () =>
                    {
                        var subtableDescription = SubtablesDescriptionSerializer.LoadFromStream(
                            binaryReader,
                            subtablesOffset,
                            loader.ConfigurationTableLoadInfo.AreAllAddresses32Bit);

                        //Try to find subtable inside the descriptor
                        var subtableDescriptor = subtableDescription.Subtables.SingleOrDefault(item => item.Id == (int)subtableType);
                        //Create instance of the subtable loader
                        var subtableLoader = createSubtableLoaderFunc.Invoke(binaryReader, loadedConfiguration);
                        //Load subtable
                        return subtableLoader.Load(subtableDescriptor);
                    });
        }

        private static void PerformAndRestoreStreamPositionAfterwards(BinaryReader binaryReader, Action actionToPerform)
        {
            PerformAndRestoreStreamPositionAfterwards<bool>(binaryReader, () => { actionToPerform(); return true; });
        }
        private static T PerformAndRestoreStreamPositionAfterwards<T>(BinaryReader binaryReader, Func<T> actionToPerform)
        {
            var position = binaryReader.BaseStream.Position;
            try
            {
                return actionToPerform();
            }
            finally
            {
                // The position is restored in finally, so even a failed read leaves the caller's
                // sequential position unchanged.
                binaryReader.BaseStream.Position = position;
            }
        }

        private static void SetParameterForceValueItems(this ConfigurationTableLoader loader, BinaryReader binaryReader, ParameterDescription parameter)
        {
            if (loader.ConfigurationTableLoadInfo.IsSupportedForceValue)
            {
                PerformAndRestoreStreamPositionAfterwards(binaryReader, () =>
                {
                    // The list is cleared first so that a parameter with no match ends up with an
                    // empty, supported list.
                    parameter.SetParameterForceValueItemsEmpty();

                    binaryReader.BaseStream.Position = loader.ConfigurationTableLoadInfo.NumForceValuesOffset;
                    int numForceValues = binaryReader.ReadByte();   //count number of parameters with forced limits

                    binaryReader.BaseStream.Position = loader.ConfigurationTableLoadInfo.SearchForceValuesOffset;
                    long listOffset;
                    long entryOffset;
                    if (loader.ConfigurationTableLoadInfo.AreAllAddresses32Bit)
                    {
                        listOffset = binaryReader.ReadUInt32();
                        entryOffset = binaryReader.ReadUInt32();
                    }
                    else
                    {
                        listOffset = binaryReader.ReadUInt16();
                        entryOffset = binaryReader.ReadUInt16();
                    }

                    for (var listIndex = 0; listIndex < numForceValues; listIndex++)   //... loop to search for parameter in list \ valNum != 0xFFFF
                    {
                        // The search list holds 16-bit object numbers. A match at position
                        // listIndex selects the force description at the same position in the
                        // entry array.
                        binaryReader.BaseStream.Position = listOffset + 2 * listIndex; //Go to next position in seach list.
                        int comObjNum = binaryReader.ReadUInt16();

                        if (parameter.Number == comObjNum) //unfortunately the for statement cannot be here since this must be executed only in "situation, when value has been found in list"
                        {
                            long fvStructLen = loader.ConfigurationTableLoadInfo.DescrForceValuesStructLength;
                            binaryReader.BaseStream.Position = entryOffset + listIndex * fvStructLen;   //Go to single force description item

                            //Load description
                            int fvComObjNumber;
                            int fvDataSourceActivatingBit;
                            bool isValue;
                            // Entries longer than 2 bytes are two words: a 12-bit number, then a
                            // word with the activating bit in bits 0-4. Two-byte entries pack a
                            // 10-bit number and a 4-bit activating bit into one word. In both
                            // layouts, bit 15 marks a value source.
                            if (fvStructLen > 2)
                            {
                                fvComObjNumber = BitsOperator.GetUInt16(binaryReader.ReadUInt16(), 0, 12);

                                var shortValue = binaryReader.ReadUInt16();
                                fvDataSourceActivatingBit = BitsOperator.GetUInt16(shortValue, 0, 5);
                                isValue = BitsOperator.GetBit(shortValue, 15);
                            }
                            else
                            {
                                var shortValue = binaryReader.ReadUInt16();
                                fvComObjNumber = BitsOperator.GetUInt16(shortValue, 0, 10);
                                fvDataSourceActivatingBit = BitsOperator.GetUInt16(shortValue, 10, 4);
                                isValue = BitsOperator.GetBit(shortValue, 15);
                            }

                            //Create item and add it
                            var getComObjectDelegate = isValue ? loader.ConfigurationTableDelegates.FindValueByIndexDelegate : loader.ConfigurationTableDelegates.FindParameterByIndexDelegate;
                            parameter.AddParameterForceValueItem(new ForceValueItemDescription()
                            {
                                ActivatingBitIndex = fvDataSourceActivatingBit,
                                Source = new ComObjectDescriptionProxy(getComObjectDelegate, fvComObjNumber)
                            });
                        }
                    }
                });
            }
            else
            {
                parameter.SetParameterForceValueItemsNotSupported();
            }
        }
        #endregion
    }
}
