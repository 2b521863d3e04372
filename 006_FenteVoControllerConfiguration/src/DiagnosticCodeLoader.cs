/*
 * Reads diagnostic code records from a binary configuration stream by overriding the version
 * check, per-item reader and collection factory of SubtableLoaderBase. Each record is a fixed
 * 10-byte layout that is unpacked into a DiagnosticCodeDescription.
 */
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Configuration
{
    //---------------------------------------------------------------------------
    internal class DiagnosticCodeLoader : SubtableLoaderBase
    {
        //---------------------------------------------------------------------------
        internal DiagnosticCodeLoader(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) : base(binaryReader, loadedConfiguration)
        {}

        //---------------------------------------------------------------------------
        protected override bool IsSubtableVersionSupported(ushort versionToCheck)
        {
            // Only subtable version 1 is accepted.
            return (versionToCheck >= 1) && (versionToCheck <= 1);
        }

        //---------------------------------------------------------------------------
        protected override object LoadItemDescription(ushort headerVersion)
        {
            // The header version is ignored because version 1 has a single record layout.
            return LoadDiagnosticCodeDescription();
        }

        //---------------------------------------------------------------------------
        protected override ISubtable CreateDescriptionCollection()
        {
            // The collection gets the DiagnosticCode names category from the loaded configuration.
            return new DiagnosticCodeDescriptionCollection(Configuration,  Configuration.AllNamesCategories[NamesCategory.DiagnosticCode]);
        }

        //---------------------------------------------------------------------------
        private DiagnosticCodeDescription LoadDiagnosticCodeDescription()
        {
            // One 32-bit word holds both the fault code and the Modbus bit position.
            uint fcAndCount = Reader.ReadUInt32();

            uint faultCode                   = BitsOperator.GetUInt32(fcAndCount, 0, 19);
            ushort modbusBitPosition     = BitsOperator.GetUInt16(fcAndCount, 19, 8);


            // The reads below must stay in stream order, or every later field and record will be
            // misaligned.
            uint fmiMask = Reader.ReadUInt32();     
            byte source  = Reader.ReadByte();

            // One byte packs the kind and the next count, split by the calls below.
            byte kindNextCnt = Reader.ReadByte();
            byte kind        = BitsOperator.GetByte(kindNextCnt, 0, 4);
            byte nextCount   = BitsOperator.GetByte(kindNextCnt, 4, 4);

 

            return new DiagnosticCodeDescription() { FaultCode = faultCode, Kind = kind, ModbusBitPosition = modbusBitPosition, NextCount = nextCount, FmiMask = fmiMask, Source = source };
        }
    }
}
