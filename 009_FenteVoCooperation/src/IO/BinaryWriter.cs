using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace FenteVo.Cooperation.IO
{
    /// <summary>
    /// A binary writer with a settable position, a stack of saved positions, and raw string writes.
    /// </summary>
    public class BinaryWriter : System.IO.BinaryWriter
    {
        private readonly Stack<long> _positions = new Stack<long>();

        public BinaryWriter(Stream output)
            : base(output)
        { }

        public BinaryWriter(Stream output, bool leaveOpen)
            : base(output, Encoding.UTF8, leaveOpen)
        { }

        public long Position
        {
            get => BaseStream.Position;
            set => BaseStream.Position = value;
        }

        public void SaveAndSetPosition(long position)
        {
            _positions.Push(Position);
            Position = position;
        }

        public void RestorePosition()
        {
            Position = _positions.Pop();
        }

        public void Write(IEnumerable<byte> bytes)
        {
            base.Write(bytes.ToArray());
        }

        /// <summary>
        /// Writes the encoded text with no length prefix and no terminator.
        /// </summary>
        public void Write(string value, Encoding encoding)
        {
            base.Write(encoding.GetBytes(value));
        }

        /// <summary>
        /// Writes a field of exactly <paramref name="length"/> bytes: the encoded text, cut or
        /// padded with nulls.
        /// </summary>
        public void Write(string value, Encoding encoding, int length)
        {
            byte[] field = new byte[length];
            byte[] bytes = encoding.GetBytes(value ?? string.Empty);
            System.Array.Copy(bytes, field, System.Math.Min(bytes.Length, length));
            base.Write(field);
        }
    }
}
