using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FenteVo.Cooperation.IO
{
    /// <summary>
    /// A binary reader with a settable position, a stack of saved positions, and the fixed-length
    /// string and byte reads of the controllers' binary formats.
    /// </summary>
    public class BinaryReader : System.IO.BinaryReader
    {
        private readonly Stack<long> _positions = new Stack<long>();

        public BinaryReader(Stream input)
            : base(input)
        { }

        public BinaryReader(Stream input, bool leaveOpen)
            : base(input, Encoding.UTF8, leaveOpen)
        { }

        public long Position
        {
            get => BaseStream.Position;
            set => BaseStream.Position = value;
        }

        public void SavePosition()
        {
            _positions.Push(Position);
        }

        public void SaveAndSetPosition(long position)
        {
            SavePosition();
            Position = position;
        }

        public void RestorePosition()
        {
            Position = _positions.Pop();
        }

        public byte[] ReadBytes(uint count)
        {
            return base.ReadBytes(checked((int)count));
        }

        /// <summary>
        /// Reads <paramref name="count"/> bytes, in reverse order when <paramref name="reverse"/> is set.
        /// </summary>
        public byte[] ReadBytes(int count, bool reverse)
        {
            byte[] bytes = base.ReadBytes(count);
            if (reverse)
                Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// Decodes exactly <paramref name="count"/> bytes, nulls included.
        /// </summary>
        public string ReadString(int count, Encoding encoding)
        {
            byte[] bytes = base.ReadBytes(count);
            if (bytes.Length < count)
                throw new EndOfStreamException();
            return encoding.GetString(bytes);
        }

        /// <summary>
        /// Reads a field of <paramref name="length"/> bytes and keeps the text before the first null.
        /// </summary>
        public string ReadStringNullTerminated(int length, Encoding encoding)
        {
            return ReadString(length, encoding).TrimNullTerminated();
        }

        /// <summary>
        /// Reads up to the next line feed; null at the end of the stream. The line end ("\n" or
        /// "\r\n") is kept only when <paramref name="includeLineEnd"/> is set.
        /// </summary>
        public string ReadLine(Encoding encoding, bool includeLineEnd)
        {
            var bytes = new List<byte>();
            int value;
            while ((value = BaseStream.ReadByte()) >= 0)
            {
                bytes.Add((byte)value);
                if (value == '\n')
                    break;
            }
            if (bytes.Count == 0)
                return null;

            string line = encoding.GetString(bytes.ToArray());
            return includeLineEnd ? line : line.TrimEnd('\r', '\n');
        }
    }
}
