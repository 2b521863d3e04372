/*
 * A generic list for subtable items that adds no members of its own.
 */
using System.Collections.Generic;


namespace FenteVo.NanoEdit.Configuration
{
	public class CfgSubTableItems<T> : System.Collections.Generic.List<T>
	{
		public CfgSubTableItems()
		{
		}
	}
}
