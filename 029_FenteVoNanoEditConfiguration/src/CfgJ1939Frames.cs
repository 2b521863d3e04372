/*
 * Table of J1939 frame entries in which a cleared entry counts as a free slot. NewSubTableItem
 * supplies new entries bound to this table, AddFrame merges a frame into an existing entry or a
 * free slot, and Clear frees all of them.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public class CfgJ1939Frames : CfgSubTableWithItems<CfgJ1939Frame>
    {
        #region Public Constructors

        public CfgJ1939Frames(CfgSubTables parent) : base(parent)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override ICfgSubTableItem NewSubTableItem()
        {
            return new CfgJ1939Frame(this);
        }

        protected override TableCode GetTabCode()
        {
            return TableCode.J1939Frames;
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Entries are scanned in order. An entry with the same Pgn and SourceAddress found before
        /// any free slot only has its count raised and keeps its ValueIndex. Otherwise the first
        /// free slot is filled, and entries after it are not checked. The method returns false when
        /// there is neither a match nor a free slot.
        /// </summary>
        public bool AddFrame(CfgJ1939BasicFrame frame, byte valueIndex)
        {
            CfgJ1939Frame emptyFile = null;
            foreach (CfgJ1939Frame item in Items)
            {
                if (item.Cleared())
                {
                    emptyFile = item;
                    break;
                }
                else if (item.Pgn == frame.Pgn && item.SourceAddress == frame.SourceAddress)
                {
                    // A valueIndex of 255 means the frame brings no value, so the count stays the
                    // same.
                    if (valueIndex < 255)
                    {
                        item.ValuesCount++;
                    }
                    return true;
                }
            }
            if (emptyFile == null)
                return false;
            emptyFile.DataPage = frame.DataPage;
            emptyFile.DestinationAddress = frame.DestinationAddress;
            emptyFile.NotUsed = frame.NotUsed;
            emptyFile.Period = frame.Period;
            emptyFile.Pgn = frame.Pgn;
            emptyFile.Priority = frame.Priority;
            emptyFile.Request = frame.Request;
            emptyFile.SourceAddress = frame.SourceAddress;
            emptyFile.TransmitFrame = frame.TransmitFrame;
            emptyFile.ValueIndex = valueIndex;
            // A new entry starts with a count of 0 when valueIndex is 255, otherwise with 1.
            emptyFile.ValuesCount = (valueIndex==255)?(byte)0:(byte)1;
            return true;
        }

        /// <summary>
        /// Entries are reset, not removed, so the table keeps its size and every slot becomes free.
        /// </summary>
        public void Clear()
        {
            foreach (CfgJ1939Frame item in this.Items)
            {
                item.Clear();
            }
        }
        #endregion Public Methods
    }
}
