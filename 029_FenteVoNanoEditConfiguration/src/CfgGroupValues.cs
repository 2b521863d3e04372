/*
 * A group of value entries that accepts only headers with the values-only bit set; it has no
 * visibility rule, so reading Visible always throws.
 */
using System;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgGroupValues : CfgGroup
    {
        protected override CfgGroupItems NewItems()
        {
            return new CfgGroupItemsValues(this);
        }

        protected override bool ValuesOnly()
        {
            return true;
        }

        public CfgGroupItemsValues Items { get { return (CfgGroupItemsValues)base.Items; } }

        public CfgGroupValues(CfgGroups Parent) : base(Parent) { }

        public override bool Visible
        {
            get
            {
                throw new InvalidOperationException();
            }
        }
    }
}
