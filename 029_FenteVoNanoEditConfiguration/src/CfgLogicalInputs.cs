/*
 * Holds logical inputs and the table that owns them. Display texts are looked up in the
 * configuration's user texts by a prefix plus the decimal logical code. Each input reaches the
 * configuration through its parent table. It finds its own position in that table, and it finds
 * the physical input that points at it by scanning the Inputs table.
 */
using System;


namespace FenteVo.NanoEdit.Configuration
{
	public class CfgLogicalInput : CfgLogicalIO
	{
        public enum LogicalIoCode : byte
        {
            NotUsed = 0,
            EmergencyStop,
            RemStartStop,
            RemStartLoad,
            AccessLock,
            AmfBlocked,
            McbFdb,
            GcbFdb,
            x8,
            x9,
            ExternWrn1,
            ExternWrn2,
            ExternWrn3,
            ExternSd1,
            ExternSd2,
            ExternSd3,
            x16,
            x17,
            x18,
            x19,
            FuelLevel,
            FuelLevelAna,
            OilPress,
            OilPressAna,
            CoolantTemp,
            CoolantTempAna,
            /// <summary>
            /// No logical input assigned.
            /// </summary>
            None = NotUsed,
        }
		CfgLogicalInputs parent;

		public CfgLogicalInput(CfgLogicalInputs parent)
		{
			this.parent = parent;
		}

		public override string Name
		{
			get
			{
				// The key is the prefix plus the decimal code, so code 20 gives "li20".
				// Description and NameInController use "lid" and "lic" and return an empty string
				// when the lookup reports failure.
				return Cfg.UserTexts.GetText("li" + base.LogicalCode.ToString());
			}
		}

		public override string Description
		{
			get
			{
				bool ok = false;
				string s = Cfg.UserTexts.GetText("lid" + base.LogicalCode.ToString(), out ok);
				if (!ok)
				{
					s = string.Empty;
				}
				return s;
			}
		}

		public override string NameInController
		{
			get
			{
				bool ok = false;
				string s = Cfg.UserTexts.GetText("lic" + base.LogicalCode.ToString(), out ok);
				if (!ok)
				{
					s = string.Empty;
				}
				return s;
			}
		}

		public new LogicalIoCode LogicalCode
		{
            get { return (LogicalIoCode)base.LogicalCode; }
		}


		public InteliNanoCfg Cfg
		{
			get
			{
				return parent.Cfg;
			}
		}

		public int Index
		{
			get
			{
				// Returns the position in the parent's Items list, or -1 when the item is not in
				// it.
				return parent.Items.IndexOf(this);
			}
		}


		public CfgInput PhysicalInput
		{
			get
			{
				// A linear scan returns the first input whose LogicalInput is this item, or null
				// when no input maps to it.
				foreach (CfgInput i in Cfg.SubTables.Inputs.Items)
				{
					if (i.LogicalInput == this)
					{
						return i;
					}
				}
				return null;
			}
		}

	}

	public class CfgLogicalInputs : CfgSubTableWithItems<CfgLogicalInput>
	{
		public CfgLogicalInputs(CfgSubTables parent)
			: base(parent)
		{
		}

		protected override TableCode GetTabCode()
		{
			return TableCode.LogicalInputs;
		}

		protected override ICfgSubTableItem NewSubTableItem()
		{
			return new CfgLogicalInput(this);
		}

		public CfgLogicalInput GetLogicalInput(byte logicalCode)
		{
			// Compares the numeric code, so the first item holding that code wins and null means
			// no item does.
			foreach (CfgLogicalInput li in Items)
			{
				if ((byte)li.LogicalCode == logicalCode)
				{
					return li;
				}
			}
			return null;
		}
	}
}
