using System;

namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Container class for FlashLoader initialization.
    /// </summary>
    class ProgrammingInitialization
    {
        /// <summary>
        /// Returns byte array ready for FlashLoader initialization.
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            var flashLoaderInit = new byte[5];
            // Packs the category into bit 5 and the type into bits 0 to 4; the mask clears bit 7.
            // For example, category 1 and type 3 give 0x23.
            flashLoaderInit[0] = (byte)((this.RegionCategory << 5 | this.RegionType) & 0x7F);
            // The next four bytes hold the data length in little-endian order.
            Array.Copy(BitConverter.GetBytes(this.DataLength), 0, flashLoaderInit, 1, 4);
            return flashLoaderInit;
        }

        /// <summary>
        /// For what data length we are communicating
        /// Used in initialization of FlashLoader.
        /// </summary>
        /// <value>The data length.</value>
        public uint DataLength
        {
            get { return dataLength; }
            set
            {
                // Caps the length at 2^25 - 1.
                if (value > 33554431)
                    throw new ArgumentOutOfRangeException();
                dataLength = value;
            }
        }
        private uint dataLength;

        /// <summary>
        /// Gets or sets the programmed area class.
        /// </summary>
        /// <value>The programmed area class.</value>
        public byte RegionCategory
        {
            get { return regionCategory; }
            set
            {
                if (value > 1)
                {
                    throw new ArgumentOutOfRangeException();
                }
                regionCategory = value;
            }
        }
        private byte regionCategory;

        /// <summary>
        /// Gets or sets the programmed area.
        /// </summary>
        /// <value>The programmed area.</value>
        public byte RegionType
        {
            get { return regionType; }
            set
            {
                if (value > 31)
                {
                    throw new ArgumentOutOfRangeException();
                }
                regionType = value;
            }
        }
        private byte regionType;
    }
}
