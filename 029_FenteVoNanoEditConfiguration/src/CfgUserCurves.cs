/*
 * Table of user curves: it creates one CfgUserCurve per record or XML element through
 * NewSubTableItem and reports the UserCurves code that matches its header.
 */
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgUserCurves : CfgSubTableWithItems<CfgUserCurve>
    {       

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="Parent"></param>
        public CfgUserCurves(CfgSubTables Parent):base(Parent) 
        {
        }

        protected override ICfgSubTableItem NewSubTableItem()
        {
            return new CfgUserCurve(this);
        }


        protected override TableCode GetTabCode()
        {
            return TableCode.UserCurves;
        }
    }
}
