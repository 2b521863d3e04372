/*
 * Holds physical outputs, each stored as a 2-byte record with an index into the logical outputs
 * table and a negation flag. The name comes from the user text "out" plus the output's own index,
 * and falls back to the controller names table at that index. NotUsed and LogicalOutput both
 * follow the stored index. XML is handled by the base and wrapped in an "Output" element.
 */
using System;
using System.Xml;
using System.IO;
namespace FenteVo.NanoEdit.Configuration
{
	public class CfgOutput : CfgIO,ICfgSubTableItem
	{

		CfgOutputs  parent ;

		public CfgOutput (CfgOutputs Parent)
		{
			this .parent =Parent ;
		}

		public override CfgLogicalIO GetLogicalIo()
		{
			return LogicalOutput;
		}

		public void ReadFromStream(MemoryStream Stream)
		{
			BinaryReader reader = new BinaryReader ( Stream );
			this.LogIndex = reader.ReadByte () ;

			// Only bit 7 of the second byte is read as Negation, and saving writes the other seven
			// bits as zero.
			byte b = reader.ReadByte () ;
			this.Negation = ( b >> 7 ) > 0;
		}

		public void SaveToStream(MemoryStream Stream)
		{
			BinaryWriter writer = new BinaryWriter ( Stream );
			writer.Write ( this.LogIndex ) ;
			byte b = (byte) (((this.Negation?1:0) << 7) ) ;
			writer.Write ( b );
		}

		public override void ReadFromXml(XmlNode Node)
		{
			base.ReadFromXml(Node);
		}

        public override void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Output");
            base.SaveToXml(Writer);
            Writer.WriteEndElement();
        }

		public void Unconfigure()
		{
			// Index 0 selects the first logical output item, and NotUsed reports whether that
			// item's code is NotConnect.
			this.LogIndex = 0;
		}


		public InteliNanoCfg Cfg
		{
			get
			{
				return parent.Cfg;
			}
		}

		public override int Index
		{
			get
			{
				return parent.Items.IndexOf(this);
			}
		}

		public CfgLogicalOutput LogicalOutput
		{
			get
			{
				// LogIndex is a list position, not a logical code. The setter stores the assigned
				// output's Index truncated to a byte.
				return this.Cfg.SubTables.LogicalOutputs.Items[LogIndex];
			}
			set
			{
				this.LogIndex = (byte) value.Index;
			}
		}

		public override string Name
		{
			get
			{
				bool ok = false;
				string s = Cfg.UserTexts.GetText("out" + Index.ToString(), out ok);
				if (ok)
				{
					return s;
				}
				return ControllerName;
			}
		}


		public override string ControllerName
		{
			get
			{
				// Any exception, such as an index past the end of the names table, yields an empty
				// name.
				try
				{
					return Cfg.SubTables.ControllerNamesOutputs.Items[Index].Name;
				}
				catch
				{
					return string.Empty;
				}
			}
		}

		public override bool NotUsed
		{
			get
			{
				bool b =  LogicalOutput.LogicalCode == CfgLogicalOutput.LogicalIoCode.NotConnect;
			
				return b;
			}
		}

		/// <summary>
		/// Sharing binary input.
		/// </summary>
		public CfgInput SharedInput
		{
			get
			{
				return Cfg.ConfigFeatures.SharedInput ( this);
			}
		}
		
	}

	public class  CfgOutputs : CfgSubTableWithItems<CfgOutput>
	{

		public CfgOutputs (CfgSubTables Parent) : base (Parent)
		{
		}

		protected override ICfgSubTableItem NewSubTableItem()
		{
			return new CfgOutput (this);
		}

		protected override TableCode GetTabCode()
		{
			return TableCode.Outputs;
		}
	}
}
