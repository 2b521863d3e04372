/*
 * Table of user-defined dimensions: it builds each item as a CfgUserDimension bound to this table
 * and reports the UserDimensions code.
 */
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgUserDimensions : CfgSubTableWithItems<CfgUserDimension>
    {
        public CfgUserDimensions(CfgSubTables parent) : base(parent)
        {   
        }

        protected override ICfgSubTableItem NewSubTableItem()
        {
            return new CfgUserDimension(this);
        }

        protected override TableCode GetTabCode()
        {
            return TableCode.UserDimensions;
        }
    }
}
