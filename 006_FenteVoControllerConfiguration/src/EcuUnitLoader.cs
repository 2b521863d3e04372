/*
 * Reads ECU unit records from a binary configuration stream by overriding the version check,
 * per-item reader and collection factory of SubtableLoaderBase. The subtable's header version is
 * passed down to the record reader, because version 2 records end with an extra word of interface
 * flags. The name of each unit is resolved through the configuration's common names table, so that
 * table must already be loaded when this reader runs.
 */
using FenteVo.Controller.Configuration.EcuUnit;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Configuration
{
    //---------------------------------------------------------------------------
    internal class EcuUnitLoader : SubtableLoaderBase
    {
        //---------------------------------------------------------------------------
        internal EcuUnitLoader(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) : base(binaryReader, loadedConfiguration)
        {}

        //---------------------------------------------------------------------------
        protected override bool IsSubtableVersionSupported(ushort versionToCheck)
        {
            // Versions 1 and 2 differ only in the trailing interface flags word.
            return (versionToCheck >= 1) && (versionToCheck <= 2);
        }

        //---------------------------------------------------------------------------
        protected override object LoadItemDescription(ushort headerVersion)
        {
            // The header version decides whether the optional trailing word is read.
            return LoadEcuUnitDescription(headerVersion);
        }

        //---------------------------------------------------------------------------
        protected override ISubtable CreateDescriptionCollection()
        {
            return new EcuUnitDescriptionCollection(Configuration);
        }

        //---------------------------------------------------------------------------
        private EcuUnitDescription LoadEcuUnitDescription(ushort formatVersion)
        {
            ushort ecuUnitTypeValue    = Reader.ReadUInt16();
            ApplicationVersion version = LoadVersion();

            ushort nameIndex           = Reader.ReadUInt16();
            // The stream stores an index into the common names table, not the name itself.
            IName name                 = Configuration.CommonNamesDescription[nameIndex];

            // C# evaluates arguments left to right, so the four 16-bit counts and the final byte
            // are taken in the order of the stream.
            EcuIOCounts ioCounts = new EcuIOCounts(Reader.ReadUInt16(), Reader.ReadUInt16(), Reader.ReadUInt16(), Reader.ReadUInt16(), Reader.ReadByte());

            byte tmp_busyStateTimeout = Reader.ReadByte();
            byte tmp_cooldownTimeMax  = Reader.ReadByte();
            byte communicationIfaceCount = Reader.ReadByte();


            // These flags stay null for version 1 records, which do not carry them.
            bool? communicationIfaceWebSupAllowed          = null;
            bool? communicationIfaceWebMonAllowed          = null; 

            if (formatVersion > 1)
            {
                // Reading this word for a version 1 record would shift every later record by two
                // bytes.
                ushort tmp_communicationIface = Reader.ReadUInt16(); 

                communicationIfaceWebSupAllowed = BitsOperator.GetBit(tmp_communicationIface, 0);
                communicationIfaceWebMonAllowed = BitsOperator.GetBit(tmp_communicationIface, 1);
            }

            return new EcuUnitDescription(name, version, tmp_busyStateTimeout, tmp_cooldownTimeMax, ecuUnitTypeValue, communicationIfaceCount, ioCounts, communicationIfaceWebSupAllowed, communicationIfaceWebMonAllowed);
        }

        //---------------------------------------------------------------------------
        private ApplicationVersion LoadVersion()
        {
            ushort rawVersionFirstWord  = Reader.ReadUInt16();
            ushort rawVersionSecondWord = Reader.ReadUInt16();

            // Each word holds two decimal parts. For example, 305 and 12034 give 3, 5, 12 and 34.
            return new ApplicationVersion(rawVersionFirstWord / 100, rawVersionFirstWord % 100, rawVersionSecondWord / 1000, rawVersionSecondWord % 1000);
        }
    }
}
