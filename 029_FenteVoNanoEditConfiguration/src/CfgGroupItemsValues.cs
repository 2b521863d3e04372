/*
 * The entry list for value groups: NewItem makes value entries, and the indexer returns them
 * typed.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public class CfgGroupItemsValues : CfgGroupItems
    {
        protected override CfgGroupItem NewItem()
        {
            return new CfgGroupItemValue(this);
        }

        public CfgGroupItemValue this[int index] { get { return (CfgGroupItemValue)base[index]; } }

        public CfgGroupItemsValues(CfgGroup Parent) : base(Parent) { }
    }
}
