/*
 * Holds logical outputs and their table, following the same pattern as logical inputs. Texts come
 * from user-text keys "lo", "lod" and "loc" followed by the decimal logical code. Description and
 * NameInController fall back to an empty string. Each output reaches the configuration and its own
 * index through the parent table.
 */
using System;


namespace FenteVo.NanoEdit.Configuration
{
	public class CfgLogicalOutput : CfgLogicalIO
	{
		public enum LogicalIoCode
		{
			NotConnect = 0,
			Starter,
			FuelSolenoid,
			StopValve,
			Alarm,
			Gcb,
			Mcb,
			ReadyForLoad,
			Prestart,
			EcuPowerRelay,
		}

		CfgLogicalOutputs parent;

		public CfgLogicalOutput(CfgLogicalOutputs parent)
		{
			this.parent = parent;
		}

		public override string Name
		{
			get
			{
				return Cfg.UserTexts.GetText("lo" + base.LogicalCode.ToString());
			}
		}

		public override string Description
		{
			get
			{
				bool ok = false;
				string s = Cfg.UserTexts.GetText("lod" + base.LogicalCode.ToString(), out ok);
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
				string s = Cfg.UserTexts.GetText("loc" + base.LogicalCode.ToString(), out ok);
				if (!ok)
				{
					s = string.Empty;
				}
				return s;
			}
		}

		public new LogicalIoCode LogicalCode
		{
			// Any stored byte casts to this enum, so codes past EcuPowerRelay give unnamed values.
			get {return (LogicalIoCode) base.LogicalCode;}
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
				// Returns -1 when the item is not in the parent's list.
				return parent.Items.IndexOf(this);
			}
		}

	}

	public class CfgLogicalOutputs : CfgSubTableWithItems<CfgLogicalOutput>
	{
		public CfgLogicalOutputs(CfgSubTables parent)
			: base(parent)
		{
		}

		protected override TableCode GetTabCode()
		{
			return TableCode.LogicalOutputs;
		}

		protected override ICfgSubTableItem NewSubTableItem()
		{
			return new CfgLogicalOutput(this);
		}
	}
}
