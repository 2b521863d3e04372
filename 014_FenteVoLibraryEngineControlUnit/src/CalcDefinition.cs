namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// Calculation definition.
    /// </summary>
    public class CalcDefinition
    {
        /// <summary>
        /// Limits are stored exactly as given; nothing checks that X1 is below X2 or Y1 below Y2,
        /// so callers must pass them in lower-then-higher order.
        /// </summary>
        public CalcDefinition(short x1, short x2, short y1, short y2)
        {
            this.X1 = x1;
            this.X2 = x2;
            this.Y1 = y1;
            this.Y2 = y2;
        }

        /// <summary>
        /// Lower X-axis limit.
        /// </summary>
        public short X1 { get; private set; }
        /// <summary>
        /// Higher X-axis limit.
        /// </summary>
        public short X2 { get; private set; }
        /// <summary>
        /// Lower Y-axis limit.
        /// </summary>
        public short Y1 { get; private set; }
        /// <summary>
        /// Higher Y-axis limit.
        /// </summary>
        public short Y2 { get; private set; }
    }
}
