/*
 * Reads the name tables of a binary configuration image and builds, for each names category, a
 * collection of names that each hold one string per language. LoadAllNamesFromStream clears the
 * target and, for every category in the load info, calls InternalLoadNameCollectionFromStream,
 * which picks one of three layouts: a single language, a names heap shared through per-language
 * access vectors, or separate name lists per language. Each layout fills one string list per
 * language, mostly through ReadAllNamesToList, and BuildNameDescriptionCollection then joins those
 * lists by index into NameDescription or CommandName objects. The layout readers set absolute
 * stream positions before reading, while ReadAllNamesToList reads sequentially from wherever its
 * caller left the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
    public class ConfigurationTableLoaderNames
    {
        /// <summary>
        /// Supplies the layout flags and offsets (language descriptor table, item lengths, heap
        /// offsets) that decide where and how every name is read.
        /// </summary>
        private readonly ConfigurationTableLoadInfo _configurationTableLoadInfo;
        private readonly ConfigurationTableDelegates _configurationTableDelegates;

        public ConfigurationTableLoaderNames(ConfigurationTableLoadInfo configurationTableLoadInfo, ConfigurationTableDelegates configurationTableDelegates)
        {
            _configurationTableLoadInfo = configurationTableLoadInfo;
            _configurationTableDelegates = configurationTableDelegates;
        }

        /// <summary>
        /// Fills and returns the same allNames instance. It is cleared first so that loading again
        /// does not keep entries from an earlier load.
        /// </summary>
        public IAllNamesCategories LoadAllNamesFromStream(IAllNamesCategories allNames, BinaryReader binaryReader, LanguageDescriptionCollection languages)
        {
            allNames.Clear();
            foreach (var tables in _configurationTableLoadInfo.ConfigurationNamesOffsetCollection)
            {
                allNames.Add(tables.NamesCategory, InternalLoadNameCollectionFromStream(binaryReader, tables.NamesCategory, languages));
            }
            return allNames;
        }

        /// <summary>
        /// Passed by value to ReadAllNamesToList, so each call gets its own copy of the settings
        /// for one language's table.
        /// </summary>
        private struct InternalLoadNamesInfoAttributes
        {
            /// <summary>
            /// Count of entries read from the stream, including the leading ones before
            /// FirstNameIndex that are then dropped.
            /// </summary>
            public UInt32 NamesArrayLength;
            /// <summary>
            /// Non-zero selects heap-referenced entries; the heap lies at OfsNames plus this value.
            /// </summary>
            public UInt32 OfsHeapNames;
            public UInt32 OfsNames;
            public Encoding Encoding;
            public bool IsFirstLanguage;
            public Int32 FirstNameIndex;
            /// <summary>
            /// Greater than zero selects fixed-width or heap entries; zero selects length-prefixed
            /// entries that carry a command number.
            /// </summary>
            public Int32 MaxNameLength;
            public bool HasLongerPcTexts;
            public bool ReplaceUnderscores;
            public Int32 StructItemNameOffset;
            /// <summary>
            /// Null means no bytes are skipped after the name field of each entry.
            /// </summary>
            public Int32? StructItemLength;
        }

        /// <summary>
        /// Reads NamesArrayLength entries starting at the current stream position and appends the
        /// kept names to listItem, and command numbers to listComObjects when one is given. The
        /// entry format is chosen per call from loadInfo and is the same for every entry.
        /// </summary>
        private static void ReadAllNamesToList(BinaryReader binaryReader, InternalLoadNamesInfoAttributes loadInfo, List<string> listItem, List<Int32> listComObjects = null)
        {
            for (uint index = 0; index < loadInfo.NamesArrayLength; index++)
            {
                string name;
                if (loadInfo.MaxNameLength > 0)
                {
                    if (loadInfo.OfsHeapNames != 0)
                    {
                        // Each entry is a 32-bit reference: the low 24 bits give the offset into
                        // the heap and the high 8 bits the length, so 0x0A000120 reads 10 bytes at
                        // heap offset 0x120.
                        UInt32 offset = binaryReader.ReadUInt32();
                        UInt32 ofs = ((ulong)offset).GetUInt32(offset: 0, bitsLength: 24);
                        UInt32 length = ((ulong)offset).GetUInt32(offset: 24, bitsLength: 8);
                        // The position is saved and restored so that the next 4-byte reference is
                        // read from the table and not from inside the heap.
                        Int64 saveBaseStreamPosition = binaryReader.BaseStream.Position;
                        binaryReader.BaseStream.Position = loadInfo.OfsNames + loadInfo.OfsHeapNames + ofs;
                        name = binaryReader.ReadString((Int32)length, loadInfo.Encoding);
                        binaryReader.BaseStream.Position = saveBaseStreamPosition;
                    }
                    else
                    {
                        // Skips any bytes that come before the name inside a fixed-size struct
                        // item.
                        if (loadInfo.StructItemNameOffset != 0)
                        {
                            binaryReader.Position += loadInfo.StructItemNameOffset;
                        }
                        name = binaryReader.ReadStringNullTerminated(loadInfo.MaxNameLength, loadInfo.Encoding);
                        // The padding arithmetic treats the name field as MaxNameLength bytes
                        // wide; with an item length of 32, name offset 4 and maximum length 20, 8
                        // bytes are skipped after the name.
                        if (loadInfo.StructItemLength != null)
                        {
                            Int32 rest = (int)loadInfo.StructItemLength - loadInfo.StructItemNameOffset - loadInfo.MaxNameLength;
                            binaryReader.Position += rest;
                        }
                    }
                }
                else
                {
                    Int32 length;
                    Int32 comNumber;
                    // The longer header is 4 bytes: a length byte, a 16-bit command number and a
                    // flag byte whose bit 0 marks the number valid. The short header packs the
                    // length into the low 4 bits of one byte, so at most 15 bytes, with bit 4 as
                    // the valid flag. An invalid number becomes -1.
                    if (loadInfo.HasLongerPcTexts)
                    {
                        length = binaryReader.ReadByte();
                        comNumber = binaryReader.ReadUInt16();
                        if (!((ulong)binaryReader.ReadByte()).GetBit(bitOffset: 0))
                        {
                            comNumber = -1;
                        }
                    }
                    else
                    {
                        Byte value = binaryReader.ReadByte();
                        length = ((ulong)value).GetUInt16(offset: 0, bitsLength: 4);
                        comNumber = binaryReader.ReadUInt16();
                        if (!((ulong)value).GetBit(bitOffset: 4))
                        {
                            comNumber = -1;
                        }
                    }

                    name = binaryReader.ReadString(length, loadInfo.Encoding);
                    // Command numbers are recorded only while reading the first language, so the
                    // list holds one number per kept name rather than one per language.
                    if (loadInfo.IsFirstLanguage && index >= loadInfo.FirstNameIndex)
                    {
                        listComObjects?.Add(comNumber);
                    }
                }

                // Entries before FirstNameIndex are still read, because the stream has to advance
                // past them, but they are left out of the list. Their command numbers are skipped
                // above as well, so the two lists stay aligned.
                if (index >= loadInfo.FirstNameIndex)
                {
                    if (loadInfo.ReplaceUnderscores)
                    {
                        // Underscores in names are replaced with a degree sign when the category
                        // asks for it.
                        name = name.Replace("_", "°");
                    }
                    listItem.Add(name);
                }
            }
        }

        /// <summary>
        /// Builds one category's collection. The layout flags are tested in order, so
        /// IsSupportedOnlyOneLanguage takes precedence over IsSupportedUnifiedNamesHeap.
        /// </summary>
        private INameDescriptionCollection InternalLoadNameCollectionFromStream(BinaryReader binaryReader, NamesCategory namesCategory, LanguageDescriptionCollection languages)
        {
            var list = new List<List<string>>();
            List<Int32>  listComObjects = new List<int>();

            var namesOffsets = _configurationTableLoadInfo.FindNameCategory(namesCategory);
            if (_configurationTableLoadInfo.IsSupportedOnlyOneLanguage)
            {
                InternalLoadNamesFromOnlyLanguage(binaryReader, languages, namesOffsets, list);
            }
            else if (_configurationTableLoadInfo.IsSupportedUnifiedNamesHeap)
            {
                InternalLoadNamesFromUnifiedHeap(binaryReader, languages, namesOffsets, list);
            }
            else
            {
                InternalLoadNamesFromNameLists(binaryReader, languages, namesOffsets, list, listComObjects);
            }
            return BuildNameDescriptionCollection(namesOffsets.NameItemType, list, listComObjects);
        }

        /// <summary>
        /// The first language's list sets the number of names; every other language list must have
        /// at least as many entries, or the indexer throws. For two languages with three names
        /// each, this yields three names, each holding [language 0 text, language 1 text]. An empty
        /// list gives an empty collection.
        /// </summary>
        private INameDescriptionCollection BuildNameDescriptionCollection(Type nameType, List<List<string>> list, List<Int32> listComObjects)
        {
            INameDescriptionCollection collection = new NameDescriptionCollection();
            if (list.Count > 0)
            {
                for (var nameIndex = 0; nameIndex < list[0].Count; nameIndex++)
                {
                    List<string> nameCollection = list.Select(listItem => listItem[nameIndex]).ToList();
                    // listComObjects is filled only by the per-language layout. For command names
                    // in the other layouts, -1 (no valid command number) is used.
                    var newName = nameType == typeof(CommandName) ? BuildNewCommandName(nameCollection, nameIndex < listComObjects.Count ? listComObjects[nameIndex] : -1) : BuildNewName(nameCollection);
                    collection.Add(newName);
                }
            }
            return collection;
        }

        private IName BuildNewName(List<string> nameCollection)
        {
            return new NameDescription(nameCollection, _configurationTableDelegates.GetTerminalSettingsDelegate);
        }
        private IName BuildNewCommandName(List<string> nameCollection, Int32 comObjNumber)
        {
            return new CommandName(nameCollection, _configurationTableDelegates.GetTerminalSettingsDelegate,comObjNumber);
        }

        /// <summary>
        /// Reads one name list per language, each found through that language's descriptor item.
        /// </summary>
        private void InternalLoadNamesFromNameLists(BinaryReader binaryReader, LanguageDescriptionCollection languages, ConfigurationNamesOffsetDescription namesOffsets, List<List<string>> list, List<Int32> listComObjects)
        {
            int numberOfLanguages = languages.Count;
            binaryReader.BaseStream.Position = _configurationTableLoadInfo.DescrLangOffset;
            // The descriptor table offset is 16 bits, and each item is DescrLangItemLength bytes
            // long, so language 2 with an item length of 0x20 starts at ofsDescrLang + 0x40.
            UInt16 ofsDescrLang = binaryReader.ReadUInt16();
            for (int langIndex = 0; langIndex < numberOfLanguages; langIndex++)
            {
                List<string> listItem = new List<string>();
                list.Add(listItem);

                UInt32 ofsCurLang = ofsDescrLang + _configurationTableLoadInfo.DescrLangItemLength * (UInt32)langIndex;
                var encoding = languages[langIndex].Encoding;

                UInt32 ofsNames;
                // The names block either starts at the language item itself or is found through a
                // 32-bit pointer stored inside it.
                if (_configurationTableLoadInfo.NameOffsetsIsInLangItem)
                {
                    ofsNames = ofsCurLang;
                }
                else
                {
                    binaryReader.BaseStream.Position = ofsCurLang + _configurationTableLoadInfo.DescrNamesItemOffset;
                    ofsNames = binaryReader.ReadUInt32();
                }

                // The name count is either at an absolute position shared by all languages or
                // relative to this language's names block.
                if (namesOffsets.NumNamesIsInHeader)
                {
                    binaryReader.BaseStream.Position = namesOffsets.NumNamesOffset;
                }
                else
                {
                    binaryReader.BaseStream.Position = ofsNames + namesOffsets.NumNamesOffset;
                }

                UInt32 numNames;
                if (namesOffsets.NumNamesIsByte)
                {
                    numNames = binaryReader.ReadByte();
                }
                else
                {
                    numNames = binaryReader.ReadUInt16();
                }


                binaryReader.BaseStream.Position = ofsNames + namesOffsets.TabNamesOffset;
                UInt32 ofsNamesDesc;
                // The pointer to the entry table is either a 32-bit absolute offset or a 16-bit
                // offset relative to the names block.
                if (_configurationTableLoadInfo.NamesArrayOffsetsAreAbsolute)
                {
                    ofsNamesDesc = binaryReader.ReadUInt32();
                }
                else
                {
                    ofsNamesDesc = (UInt32)(binaryReader.ReadUInt16() + ofsNames);
                }

                Int32 firstNameIndex;
                // A FirstNameIndexOffset of zero means no leading entries are dropped; otherwise
                // the index is read from that absolute position.
                if (namesOffsets.FirstNameIndexOffset > 0)
                {
                    binaryReader.BaseStream.Position = namesOffsets.FirstNameIndexOffset;
                    firstNameIndex = binaryReader.ReadUInt16();
                }
                else
                {
                    firstNameIndex = 0;
                }

                UInt32 ofsHeapNames = 0;
                // When dynamic texts are not supported, the heap offset stays 0, which makes
                // ReadAllNamesToList read inline entries instead of heap references.
                if (namesOffsets.AreDynamicTextsSupported)
                {
                    binaryReader.BaseStream.Position = ofsNames + _configurationTableLoadInfo.NamesHeapContentsOffset;
                    ofsHeapNames = binaryReader.ReadUInt32();
                }

                // This position has to be set last, because the earlier reads moved the stream and
                // ReadAllNamesToList starts reading at the current position.
                binaryReader.BaseStream.Position = ofsNamesDesc;

                InternalLoadNamesInfoAttributes loadInfo = new InternalLoadNamesInfoAttributes()
                {
                    NamesArrayLength = numNames,
                    OfsHeapNames = ofsHeapNames,
                    OfsNames = ofsNames,
                    Encoding = encoding,
                    IsFirstLanguage = langIndex == 0,
                    FirstNameIndex = firstNameIndex,
                    MaxNameLength = namesOffsets.MaxNameLength,
                    HasLongerPcTexts = namesOffsets.HasLongerPcTexts,
                    ReplaceUnderscores = namesOffsets.ReplaceUnderscores,
                    StructItemNameOffset = namesOffsets.StructItemNameOffset,
                    StructItemLength = namesOffsets.StructItemLength,
                };
                ReadAllNamesToList(binaryReader,loadInfo, listItem, listComObjects);

            }
        }

        /// <summary>
        /// Each language has its own access vector and heap. The name count and first index come
        /// from absolute positions shared by all languages, and no command numbers are read.
        /// </summary>
        private void InternalLoadNamesFromUnifiedHeap(BinaryReader binaryReader, LanguageDescriptionCollection languages, ConfigurationNamesOffsetDescription namesOffsets, List<List<string>> list)
        {
            int numberOfLanguages = languages.Count;
            binaryReader.BaseStream.Position = _configurationTableLoadInfo.DescrLangOffset;
            UInt16 ofsDescrLang = binaryReader.ReadUInt16();
            for (int langIndex = 0; langIndex < numberOfLanguages; langIndex++)
            {
                List<string> listItem = new List<string>();
                list.Add(listItem);

                UInt32 ofsCurLang = ofsDescrLang + _configurationTableLoadInfo.DescrLangItemLength * (UInt32)langIndex;
                binaryReader.BaseStream.Position = ofsCurLang + _configurationTableLoadInfo.NamesHeapAccessVectorOffset;
                UInt32 ofsNamesHeapAccessVector = binaryReader.ReadUInt32();

                binaryReader.BaseStream.Position = ofsCurLang + _configurationTableLoadInfo.NamesHeapContentsOffset;
                UInt32 ofsNamesHeap = binaryReader.ReadUInt32();

                binaryReader.BaseStream.Position = namesOffsets.NumNamesOffset;
                UInt32 numNames;
                if (namesOffsets.NumNamesIsByte)
                {
                    numNames = binaryReader.ReadByte();
                }
                else
                {
                    numNames = binaryReader.ReadUInt16();
                }

                binaryReader.BaseStream.Position = namesOffsets.TabNamesOffset;
                // In this layout TabNamesOffset holds the index of the first vector item for the
                // category, not a table pointer.
                UInt32 firstNameIndex = binaryReader.ReadUInt16();

                for (uint i = 0; i < numNames; i++)
                {
                    var w = _configurationTableLoadInfo.IsNamesHeapAccessVectorItemWord ? 2 : 4;

                    // Items are 2 or 4 bytes wide; with a first index of 10, i equal to 3 and
                    // 2-byte items, the entry is read at the vector offset plus 26.
                    Int64 ofsName = ofsNamesHeapAccessVector + w * (firstNameIndex + i);
                    binaryReader.BaseStream.Position = ofsName;
                    UInt32 ofs = _configurationTableLoadInfo.IsNamesHeapAccessVectorItemWord ? binaryReader.ReadUInt16() : binaryReader.ReadUInt32();

                    binaryReader.BaseStream.Position = ofsNamesHeap + ofs;
                    // Each heap name is prefixed by a single length byte, so names are at most 255
                    // bytes long. They are decoded as UTF-8 whatever the language's own encoding.
                    UInt32 length = binaryReader.ReadByte();

                    string name = binaryReader.ReadString((Int32)length, Encoding.UTF8);
                    listItem.Add(name);
                }
            }
        }

        /// <summary>
        /// Reads the single language's table from a 16-bit count and a 16-bit absolute table
        /// offset. Heap references and leading-entry skipping are both disabled here.
        /// </summary>
        private void InternalLoadNamesFromOnlyLanguage(BinaryReader binaryReader, LanguageDescriptionCollection languages, ConfigurationNamesOffsetDescription namesOffsets, List<List<string>> list)
        {
            List<string> listItem = new List<string>();
            list.Add(listItem);

            var encoding = languages[0].Encoding;

            binaryReader.BaseStream.Position = namesOffsets.NumNamesOffset;
            UInt32 numNames = binaryReader.ReadUInt16();

            binaryReader.BaseStream.Position = namesOffsets.TabNamesOffset;
            UInt32 ofsNamesDesc = binaryReader.ReadUInt16();

            binaryReader.BaseStream.Position = ofsNamesDesc;

            InternalLoadNamesInfoAttributes loadInfo = new InternalLoadNamesInfoAttributes()
            {
                NamesArrayLength = numNames,
                OfsHeapNames = 0,
                OfsNames = 0,
                Encoding = encoding,
                IsFirstLanguage = true,
                FirstNameIndex = 0,
                MaxNameLength = namesOffsets.MaxNameLength,
                HasLongerPcTexts = namesOffsets.HasLongerPcTexts,
                ReplaceUnderscores = namesOffsets.ReplaceUnderscores,
                StructItemNameOffset = namesOffsets.StructItemNameOffset,
                StructItemLength = namesOffsets.StructItemLength,
            };

            // No command number list is passed, so command names built from this layout all get
            // -1.
            ReadAllNamesToList(binaryReader, loadInfo, listItem);
        }
    }
}
