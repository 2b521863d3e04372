using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FenteVo.Cooperation.IO
{
    /// <summary>
    /// Records are kept in the order of the lines they were read from; each line gives one record.
    /// </summary>
    public class MotorolaSRecordCollection : List<MotorolaSRecord>
    {
        /// <summary>
        /// Loads a file containing S-Records used for SignalTap II or Run-Time Editing.
        /// </summary>
        /// <param name="path">Path to a file.</param>
        /// <returns>A collection of S-Records</returns>
        public static MotorolaSRecordCollection Load(string path) {

            // The file is closed as soon as all records are read; the collection keeps no handle
            // to it.
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                return Load(stream);
            }
        }

        /// <summary>
        /// Loads a data stream of a file containing S-Records used for SignalTap II 
        /// or Run-Time editing.
        /// </summary>
        /// <param name="stream">Stream of a file.</param>
        /// <returns>A collection of S-Records</returns>
        public static MotorolaSRecordCollection Load(Stream stream)
        {
            MotorolaSRecordCollection output = new MotorolaSRecordCollection();
            string str;
            
            // The reader is never disposed, so the caller's stream stays open and remains the
            // caller's to close.
            BinaryReader stringReader = new BinaryReader(stream);
           
            str = stringReader.ReadLine(Encoding.ASCII, false);
            // Reading stops at the first null line; an empty stream gives an empty collection.
            while (str != null)
            {
                MotorolaSRecord record = new MotorolaSRecord();
                record.Load(str);
                output.Add(record);
                str = stringReader.ReadLine(Encoding.ASCII, false);
            }
            return output;
        }


        /// <summary>
        /// Gets a header of records collection.
        /// </summary>
        public string Header {
            get {
                // Only the first record is checked; on an empty collection this[0] throws
                // ArgumentOutOfRangeException instead of returning null.
                if (this[0].Type == RecordType.Header) {
                    return Encoding.ASCII.GetString(this[0].Data);
                } else {
                    return null;
                }
            }
        }
    }
}
