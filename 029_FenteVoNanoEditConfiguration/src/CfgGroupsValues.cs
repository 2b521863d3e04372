/*
 * Collects the values-only groups: NewGroup makes CfgGroupValues, they are saved under
 * ValuesGroups, and the indexer returns them typed.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public class CfgGroupsValues : CfgGroups
    {
        protected override CfgGroup NewGroup()
        {
            return new CfgGroupValues(this);
        }

        protected override string TagName()
        {
            return "ValuesGroups";
        }

        public CfgGroupValues this[int index] { get { return (CfgGroupValues)base[index]; } }

        public CfgGroupsValues(InteliNanoCfg Parent) : base(Parent) { }
    }
}
