using System.IO;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;

namespace FenteVo.Communication.Core.Programming
{
    class ProgrammingBlock
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammingBlock"/> class.
        /// </summary>
        /// <param name="address">The programming block address.</param>
        public ProgrammingBlock(uint address)
        {
            Address = address;
            Data = new MemoryStream();
        }

        public uint Address { get; private set; }

        public Stream Data { get; private set; }

        /// <summary>
        /// Inclusive last address; computed in long so that Address 0 with no data gives
        /// uint.MaxValue rather than overflowing.
        /// </summary>
        public uint EndAddress => (uint)((long)Address + Data.Length - 1);

    }
}
