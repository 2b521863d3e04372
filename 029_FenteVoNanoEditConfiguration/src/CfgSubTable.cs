/*
 * Each subtable gets its table code from GetTabCode and uses it to fetch its header from the
 * parent collection on every Header access. Cfg is likewise read through the parent.
 * MaximalSupportedVersion is a getter-only auto-property.
 */
using System.Xml;
using System.IO;


namespace FenteVo.NanoEdit.Configuration
{
	/// <summary>
	/// Base class for the generic handling of various InteliNano configuration subtables.
	/// </summary>
	public abstract class CfgSubTable : ICfgSubTable
	{
		CfgSubTables parent;

		protected abstract TableCode GetTabCode();
		public abstract void ReadFromStream(MemoryStream Stream, int ItemsCount);

		public abstract void SaveToStream(MemoryStream Stream);

		public abstract void ReadFromXml(XmlNode Node);
		public abstract void SaveToXml(XmlWriter Writer);

		public CfgSubTable(CfgSubTables Parent)
		{
			this.parent = Parent;
		}

		public CfgSubTableHeader Header
		{
			get
			{
				return parent.SubTableHeader(TabCode); 
			}
		}

		public TableCode TabCode
		{
			get
			{
				return GetTabCode();
			}
		}


		public InteliNanoCfg Cfg
		{
			get
			{
				return parent.Cfg;
			}
		}

		public virtual int MaximalSupportedVersion
		{
			// Returns 0 unless a subclass overrides it.
			get;
		}

	}
}
