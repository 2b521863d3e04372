/*
 * A group of parameter entries that accepts only headers with the values-only bit clear.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public class CfgGroupParameters : CfgGroup
    {
        protected override CfgGroupItems NewItems()
        {
            return new CfgGroupItemsParameters(this);
        }

        protected override bool ValuesOnly()
        {
            return false;
        }

        public CfgGroupItemsParameters Items { get { return (CfgGroupItemsParameters)base.Items; } }

        public CfgGroupParameters(CfgGroups Parent) : base(Parent) { }

        public override bool Visible
        {
            get
            {
                if (Mask == 0)
                    return true;
                // Mask n selects bit n-1 of the show mask, the same rule as for parameter entries;
                // mask 1 tests bit 0.
                return (Cfg.ShowMask.Mask >> (Mask - 1) & 0x01) > 0;
            }
        }
    }
}
