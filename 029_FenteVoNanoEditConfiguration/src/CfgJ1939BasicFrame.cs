/*
 * Holds the header fields of one J1939 frame entry and defines its cleared state as a fixed set of
 * sentinel values. Clear writes that set and Cleared tests for it, so the two must change
 * together. A derived class can extend Clear, but Cleared still checks only these nine fields.
 */
using System;

namespace FenteVo.NanoEdit.Configuration
{
    ///
    /// Uncomplete J1939 Frame configuration without Value Index
    ///

    public class CfgJ1939BasicFrame
    {
        #region Constructors

        #endregion Constructors

        #region Public Methods

        public virtual void Clear()
        {
            this.Pgn = 65535;
            this.SourceAddress = 255;
            this.DestinationAddress = 255;
            this.Priority = 7;
            this.NotUsed = true;
            this.TransmitFrame = true;
            this.DataPage = true;
            this.Request = true;
            this.Period = 255;
        }

        public bool Cleared()
        {
            // True only when every field still holds the value Clear wrote; changing any single
            // field, such as setting Pgn to 0xFEF1, makes the entry count as in use.
            return this.Pgn == 65535 &&
                this.SourceAddress == 255 &&
                this.DestinationAddress == 255 &&
                this.Priority == 7 &&
                this.NotUsed == true &&
                this.TransmitFrame == true &&
                this.DataPage == true &&
                this.Request == true &&
                this.Period == 255;
        }
        #endregion Public Methods

        #region Public Properties
        public UInt16 Pgn { get; set; }
        public byte SourceAddress { get; set; }
        public byte DestinationAddress { get; set; }
        public byte Priority { get; set; }
        public bool NotUsed { get; set; }
        public bool TransmitFrame { get; set; }
        public bool DataPage { get; set; }
        public bool Request { get; set; }
        public UInt16 Period { get; set; }

        #endregion Public Properties


    }
}
