/*
 * A dimension entry that keeps its parent list and reports its own position there through IndexOf.
 */
using System;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgDimension : CustomDimension
    {
        private CfgDimensions parent;

        public int Index
        {
            get { return parent.IndexOf(this); }
        }

        public CfgDimension(CfgDimensions parent) : base()
        {
            this.parent = parent;
        }
    }
}
