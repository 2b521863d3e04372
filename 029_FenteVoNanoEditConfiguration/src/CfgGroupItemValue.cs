/*
 * A group entry pointing into the configuration's value list, where Number converts between a
 * value number and its list position.
 */
using System;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgGroupItemValue : CfgGroupItem
    {
        public CfgGroupItemValue(CfgGroupItems Parent) : base(Parent) { }

        public override ushort Number
        {
            get
            {
                return Value.Number;
            }
            set
            {
                index = (ushort)Cfg.Values.IndexOf(Cfg.Values.Find(value));
            }
        }

        public CfgValue Value { get { return Cfg.Values[index]; } }

        public override bool Visible
        {
            get
            {
                // Value entries carry no visibility rule, so reading Visible always throws.
                throw new InvalidOperationException();
            }
        }
    }
}
