/*
 * Merges address-and-data records into contiguous programming blocks. AddRecord rejects any record
 * that overlaps an existing block. It appends a record to the block ending just before it, and
 * otherwise starts a new block. Merging happens only when records arrive in ascending address
 * order, which is why the S-record loader sorts first. Three Load factories feed AddRecord from an
 * S-record collection, from XML block elements, or from one buffer, and DataLength totals the
 * stored bytes.
 */
using FenteVo.Cooperation.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;
using System.Xml.Linq;
using FenteVo.Cooperation;
using System.ComponentModel;

namespace FenteVo.Communication.Core.Programming
{
    class ProgrammingBlockCollection : List<ProgrammingBlock>
    {
        private ProgrammingBlock AddRecord(MotorolaSRecord record)
        {
            return AddRecord(record.Address, record.Data);
        }

        private ProgrammingBlock AddRecord(uint address, byte[] source)
        {
            // The end address is computed in long and then cast; a record at 0x100 with 16 bytes
            // spans 0x100 to 0x10F.
            if (FindOverlapped(address, (uint)((long)address + source.Length - 1)) != null)
            {
                throw new ArgumentException("Overlapped records");
            }

            // A record starting at 0x110 joins a block ending at 0x10F, and the write appends it
            // to that block's MemoryStream, whose position stays at its end after each earlier
            // write.
            var block = FindPreceding(address);
            if (block == null)
            {
                block = new ProgrammingBlock(address);
                Add(block);
            }

            block.Data.Write(source, 0, source.Length);

            return block;
        }

        private ProgrammingBlock FindOverlapped(uint startAddress, uint endAddress)
        {
            // With start at or below end, this reduces to the usual interval test: end at or after
            // the block start and start at or before the block end. So a block 0x100–0x10F and a
            // record 0x110–0x11F do not overlap.
            return this.FirstOrDefault(record => (startAddress >= record.Address || endAddress >= record.Address) && (startAddress <= record.EndAddress || endAddress <= record.EndAddress));
        }

        private ProgrammingBlock FindPreceding(uint address)
        {
            return this.FirstOrDefault(block => block.EndAddress == address - 1);
        }

        public static ProgrammingBlockCollection Load(MotorolaSRecordCollection sRecordCollection)
        {
            // Fewer than three records yields null, not an empty collection.
            if (sRecordCollection.Count < 3)
            {
                return null;
            }
            // The type is taken from the second record before sorting, and only records of that
            // same type are loaded.
            var recordType = sRecordCollection[1].Type;

            var records = sRecordCollection.OrderBy(record => record.Address).ToList();

            var result = new ProgrammingBlockCollection();
            foreach (var record in records.Where(record => record.Type == recordType))
            {
                result.AddRecord(record);
            }
            return result;
        }

        public static ProgrammingBlockCollection Load(XElement blocksElement)
        {
            ProgrammingBlockCollection result = new ProgrammingBlockCollection();
            foreach (var element in blocksElement.Elements(XName.Get("block")))
            {
                var data = Convert.FromBase64String(element.Value);
                var addressString = element.Attribute(XName.Get("address")).Value;
                // Each block's address attribute is read and converted before its data is added.
                var address = new UInt32Converter().ConvertFromString(addressString);
                if (address == null)
                {
                    throw new ArgumentException("Invalid block address");
                }

                result.AddRecord((uint)address, data);
            }

            return result;
        }

        public static ProgrammingBlockCollection Load(uint address, byte[] source)
        {
            ProgrammingBlockCollection result = new ProgrammingBlockCollection();
            result.AddRecord(address, source);
            return result;
        }

        /// <summary>
        /// Sums the stream lengths of all blocks and casts the total to uint.
        /// </summary>
        public uint DataLength => (uint)this.Sum(block => block.Data.Length);
    }
}
