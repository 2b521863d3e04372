/*
 * Draws a user curve and lets a click select one of its points. The points live in a list that
 * callers fill through the ICurvePointManipulator methods, and every change calls Invalidate. On
 * each paint and on each click, Layout maps the point values to pixels inside a frame inset by
 * Margin. On paint the points are joined by lines in X order, and the selected point is drawn
 * larger and red with its values beside it. A click is hit-tested against the same layout and
 * raises PointSelected for the first point near it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    /// <summary>
    /// Graph of a user curve: its points joined by lines between MinimumX and MaximumX, the
    /// selected point marked, the title above and the axis labels beside. A click on a point
    /// selects it (PointSelected). Drawn by itself (Mono has no working Charting control).
    /// </summary>
    public class CurveChart : Control, ICurvePointManipulator
    {
        /// <summary>
        /// Margin is the inset, in pixels, between the control's edge and the frame. Marker is the
        /// radius of a point; the selected point uses Marker + 2, the same tolerance a click gets.
        /// </summary>
        private const int Margin = 40;
        private const int Marker = 4;
        private readonly List<CurvePoint> _points = new List<CurvePoint>();
        private CurvePoint _selectedPoint;
        private string _title = string.Empty;
        private string _labelX = string.Empty;
        private string _labelY = string.Empty;
        private byte _decimalPlacesX;
        private byte _decimalPlacesY;
        private uint _minimumX;
        private uint _maximumX;

        public event CurvePointDelegate PointSelected;
        public event CurvePointUpdateDelegate PointUpdate;

        public CurveChart()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>
        /// Every setter invalidates, so any change to a label or range is redrawn.
        /// </summary>
        public string Title { get { return _title; } set { _title = value; Invalidate(); } }
        public string LabelX { get { return _labelX; } set { _labelX = value; Invalidate(); } }
        public string LabelY { get { return _labelY; } set { _labelY = value; Invalidate(); } }
        public byte DecimalPlacesX { get { return _decimalPlacesX; } set { _decimalPlacesX = value; Invalidate(); } }
        public byte DecimalPlacesY { get { return _decimalPlacesY; } set { _decimalPlacesY = value; Invalidate(); } }
        public uint MinimumX { get { return _minimumX; } set { _minimumX = value; Invalidate(); } }
        public uint MaximumX { get { return _maximumX; } set { _maximumX = value; Invalidate(); } }

        public void SelectPoint(CurvePoint Point) { _selectedPoint = Point; Invalidate(); }
        public void AddPoint(CurvePoint Point) { _points.Add(Point); Invalidate(); }
        public void AddPoints(List<CurvePoint> Points) { _points.AddRange(Points); Invalidate(); }
        public void RemovePoint(CurvePoint Point) { _points.Remove(Point); Invalidate(); }
        public void RemoveAllPoints() { _points.Clear(); Invalidate(); }
        /// <summary>
        /// Positions are computed from the list at paint time, so a changed point only needs a
        /// repaint.
        /// </summary>
        public void UpdatePoint(CurvePoint Point) { Invalidate(); }

        /// <summary>
        /// Place of each point in the drawing area, the X range from MinimumX to MaximumX (or the
        /// points' own range), the Y range from the points.
        /// </summary>
        private List<KeyValuePair<CurvePoint, Point>> Layout()
        {
            var result = new List<KeyValuePair<CurvePoint, Point>>();
            if (_points.Count == 0)
                return result;
            // Example: MinimumX 0 and MaximumX 100 give the X range 0..100 even if the points lie
            // at 20..50. When MaximumX is not above MinimumX, for instance both 0, the range comes
            // from the points themselves.
            double minX = MaximumX > MinimumX ? MinimumX : _points.Min(p => (double)p.X);
            double maxX = MaximumX > MinimumX ? MaximumX : _points.Max(p => (double)p.X);
            double minY = _points.Min(p => (double)p.Y), maxY = _points.Max(p => (double)p.Y);
            // Math.Max keeps the area at least 1 pixel wide and high when the control is smaller
            // than both margins.
            Rectangle area = new Rectangle(Margin, Margin, Math.Max(1, Width - 2 * Margin), Math.Max(1, Height - 2 * Margin));
            // Sorted by X so that the lines join the points from left to right, whatever order
            // they were added in.
            foreach (CurvePoint point in _points.OrderBy(p => p.X))
            {
                // Example: area left 40, width 200, X range 0..100, point X 25 gives x = 40 + 50 =
                // 90. A zero-width range puts all points at the left edge.
                int x = area.Left + (int)(maxX > minX ? (point.X - minX) / (maxX - minX) * area.Width : 0);
                // Y grows upward, being measured from the bottom. Example: height 300 gives an
                // area from 40 to 260; when all Y values are equal, y = 260 − 110 = 150, the
                // middle.
                int y = area.Bottom - (int)(maxY > minY ? (point.Y - minY) / (maxY - minY) * area.Height : area.Height / 2);
                result.Add(new KeyValuePair<CurvePoint, Point>(point, new Point(x, y)));
            }
            return result;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.DrawRectangle(Pens.Gray, Margin, Margin, Math.Max(1, Width - 2 * Margin), Math.Max(1, Height - 2 * Margin));
            g.DrawString(Title, Font, Brushes.Black, Margin, 5);
            g.DrawString(LabelX, Font, Brushes.Black, Width - Margin - 80, Height - Margin + 5);
            g.DrawString(LabelY, Font, Brushes.Black, 5, Margin - 18);
            List<KeyValuePair<CurvePoint, Point>> places = Layout();
            // DrawLines needs at least two points, so a single point gets only its marker.
            if (places.Count > 1)
                g.DrawLines(Pens.Blue, places.Select(p => p.Value).ToArray());
            foreach (var place in places)
            {
                int size = place.Key == _selectedPoint ? Marker + 2 : Marker;
                g.FillEllipse(place.Key == _selectedPoint ? Brushes.Red : Brushes.Blue, place.Value.X - size, place.Value.Y - size, 2 * size, 2 * size);
                // The value label, "X; Y" with each side's decimal places, is drawn only for the
                // selected point.
                string text = ConvertMethods.UInt32ToDecimal(place.Key.X, DecimalPlacesX) + "; " + ConvertMethods.Int32ToDecimal(place.Key.Y, DecimalPlacesY);
                if (place.Key == _selectedPoint)
                    g.DrawString(text, Font, Brushes.Red, place.Value.X + size, place.Value.Y - 2 * size - Font.Height);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (var place in Layout())
            {
                // Hits a square of ±(Marker + 2) pixels around each point; the first match in X
                // order wins, and nothing happens without a PointSelected subscriber.
                if (Math.Abs(place.Value.X - e.X) <= Marker + 2 && Math.Abs(place.Value.Y - e.Y) <= Marker + 2 && PointSelected != null)
                {
                    PointSelected(this, new CurvePointEventArgs(place.Key));
                    return;
                }
            }
        }
    }
}
