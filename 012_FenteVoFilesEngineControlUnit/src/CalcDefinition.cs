/*
 * Holds four short values, X1, X2, Y1 and Y2, which are set only once, through the constructor.
 */
namespace FenteVo.Files.EngineControlUnit
{
	public class CalcDefinition
	{
		public short X1 { get; private set; }
		public short X2 { get; private set; }
		public short Y1 { get; private set; }
		public short Y2 { get; private set; }
		
		public CalcDefinition(short x1,short x2,short y1,short y2)
		{
			X1 = x1;
			X2 = x2;
			Y1 = y1;
			Y2 = y2;
		}
		
	}
}
