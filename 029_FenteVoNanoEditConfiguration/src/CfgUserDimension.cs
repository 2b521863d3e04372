/*
 * A user-defined dimension read from the user dimensions table; it reuses CustomDimension for its
 * data and stream writing and adds its position in the owning table.
 */
using FenteVo.NanoEdit.Configuration;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgUserDimension : CustomDimension, ICfgSubTableItem
    {
        private CfgUserDimensions parent;

        public CfgUserDimension(CfgUserDimensions parent) : base()
        {
            this.parent = parent;
        }
 
        /// <summary>
        /// Forwards to CustomDimension so that the item meets the table's item interface.
        /// </summary>
        public void SaveToStream(MemoryStream stream)
        {
            base.SaveToStream(stream);
        }

        /// <summary>
        /// Custom dimension decimal places.
        /// </summary>
        public new byte DecimalPlaces
        {
            // Re-exposed with new over the base member, so it reads and writes the same stored
            // value.
            get
            {
                return base.DecimalPlaces;
            }
            set
            {
                base.DecimalPlaces = value;
            }
        }

        /// <summary>
        /// Custom dimension name.
        /// </summary>
        public new string Dimension
        {
            get
            {
                return base.Dimension;
            }
            set
            {
                base.Dimension = value;
            }
        }

        public int Index
        {
            get
            {
                return parent.Items.IndexOf(this);
            }
        }
    }
}
