using System;

namespace FenteVo.Cooperation {
    /// <summary>
    /// Represents a range of values.
    /// </summary>
    public class Range<T> where T : IComparable<T> {

        /// <summary>
        /// Constructs a new instance of <see cref="Range{T}"/> class.
        /// </summary>
        /// <param name="minimum">A minimum value of range.</param>
        /// <param name="maximum">A maximum value of range.</param>
        public Range(T minimum, T maximum) {
            // minimum above maximum is accepted here; IsValid reports it, and ContainsValue is
            // then false for every value.
            this.Minimum = minimum;
            this.Maximum = maximum;
        }

        /// <summary>
        /// Gets a maximum value of range.
        /// </summary>
        public T Maximum { get; private set; }

        /// <summary>
        /// Gets a minimum value of range.
        /// </summary>
        public T Minimum { get; private set; }

        /// <summary>
        /// Returns information about state of range. If a given value is contained in the range, then
        /// returns true, otherwise false.
        /// </summary>
        /// <returns>A value that indicates a state of range.</returns>
        public bool ContainsValue(T value) {
            // Both ends are inclusive: a range of 1 to 5 contains 1 and 5 but not 6.
            return PerformCheck(value, Minimum, Maximum);
        }


        /// <summary>
        /// Also true when Minimum equals Maximum, a range of one value.
        /// </summary>
        public bool IsValid() {
            return Minimum.CompareTo(Maximum) <= 0;
        }

        /// <summary>
        /// Returns a String that represents a range in form of ([Minimum] - [Maximum]).
        /// </summary>
        /// <returns>A string in form of ([Minimum] - [Maximum]).</returns>
        public override string ToString() {
            // A range of 1 to 5 gives "[1 - 5]".
            return String.Format("[{0} - {1}]", this.Minimum, this.Maximum);
        }

        /// <summary>
        /// Checks a given value (<see cref="value"/>) if its not out of range ([<see cref="minimum"/> - <see cref="maximum"/>]).
        /// </summary>
        /// <param name="value">A checked value (integer, enum, decimal, ...).</param>
        /// <param name="minimum">A minimum possible value of a checked value.</param>
        /// <param name="maximum">A maximum possible value of a checked value.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Thrown when <paramref name="value"/> is out of range.
        /// </exception>
        public static void CheckValueRange(T value, T minimum, T maximum, string valueName = "Not specified") {
            // It allows to check the nullable types => return if its null.
            if (value == null) {
                // A null value passes without any check, since CompareTo cannot be called on null.
                return;
            }

            if (!PerformCheck(value, minimum, maximum)) {
                throw new ArgumentOutOfRangeException(String.Format("Value ({0}) is out of range. Required values : {1} - {2}.", valueName, minimum, maximum));
            }
        }

        private static bool PerformCheck(T value, T minimum, T maximum) {
            return (value.CompareTo(minimum) >= 0 && value.CompareTo(maximum) <= 0);
        }
    }
}
