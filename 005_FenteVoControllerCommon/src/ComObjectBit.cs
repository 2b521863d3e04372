/*
 * Identifies a communication object, or one bit in it, by number and optional bit index. It uses
 * value equality, so instances compare by content and can serve as dictionary keys.
 */
using System;

namespace FenteVo.Controller.Common
{
    public class ComObjectBit : IEquatable<ComObjectBit>
    {
        public ComObjectBit(int comObjectNumber, int? bitIndex = null)
        {
            ComObjectNumber = comObjectNumber;
            BitIndex = bitIndex;
        }

        public int ComObjectNumber { get; }
        public int? BitIndex { get; }

        /// <summary>
        /// Static object.Equals makes two nulls equal and one null unequal before it calls the
        /// override.
        /// </summary>
        public static bool operator ==(ComObjectBit comObjectA, ComObjectBit comObjectB)
        {
            return Equals(comObjectA, comObjectB);
        }

        public static bool operator !=(ComObjectBit comObjectA, ComObjectBit comObjectB)
        {
            return !Equals(comObjectA, comObjectB);
        }

        public bool Equals(ComObjectBit other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return ComObjectNumber == other.ComObjectNumber && BitIndex == other.BitIndex;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // A subclass instance never equals a base instance.
            if (obj.GetType() != GetType())
                return false;

            return Equals((ComObjectBit)obj);
        }

        public override int GetHashCode()
        {
            // A null BitIndex hashes to 0, and an int hashes to its own value, so (3, 1) hashes to
            // 3 ^ 1 = 2.
            return ComObjectNumber.GetHashCode() ^ BitIndex.GetHashCode();
        }
    }
}
