/*
 * Reads and writes two identification blocks in order, dongle then ID chip, each a 16-bit features
 * word followed by an EEPROM record. An EEPROM record that fails to load is stored as null rather
 * than failing the whole load. Save writes 32 zero bytes in place of such a record.
 */
using System;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Entities
{
    public class LegacyIdentification : Identification
    {
        public IdentificationEeprom DongleEeprom { get; private set; }

        public IdentificationFeatures DongleFeatures { get; private set; }

        public IdentificationEeprom IdChipEeprom { get; private set; }

        public IdentificationFeatures IdChipFeatures { get; private set; }

        /// <summary>
        /// Prefers the ID chip name, falls back to the dongle name, and gives null when neither
        /// EEPROM loaded.
        /// </summary>
        public override String HardwareName
        {
            get
            {
                if (IdChipEeprom == null)
                {
                    return DongleEeprom?.Name;
                }

                return IdChipEeprom.Name;
            }
        }

        protected override void Load(BinaryReader binaryReader)
        {
            DongleFeatures = new IdentificationFeatures(binaryReader.ReadUInt16());

            DongleEeprom = new IdentificationEeprom();
            try
            {
                DongleEeprom.Load(binaryReader);
            }
            catch
            {
                DongleEeprom = null;
            }

            IdChipFeatures = new IdentificationFeatures(binaryReader.ReadUInt16());

            IdChipEeprom = new IdentificationEeprom();
            try
            {
                IdChipEeprom.Load(binaryReader);
            }
            catch
            {
                IdChipEeprom = null;
            }
        }

        protected override void Save(BinaryWriter binaryWriter)
        {
            // DongleFeatures and IdChipFeatures are set only by Load, so calling Save before Load
            // throws NullReferenceException.
            binaryWriter.Write(DongleFeatures.Data);
            if (DongleEeprom != null)
            {
                DongleEeprom.Save(binaryWriter);
            }
            else
            {
                binaryWriter.Write(new Byte[32]);
            }

            binaryWriter.Write(IdChipFeatures.Data);
            if (IdChipEeprom != null)
            {
                IdChipEeprom.Save(binaryWriter);
            }
            else
            {
                binaryWriter.Write(new Byte[32]);
            }
        }
    }
}
