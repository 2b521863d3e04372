using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    /// <summary>
    /// Graph of a user curve: its points joined by lines between MinimumX and MaximumX, the
    /// selected point marked. A click on a point selects it (PointSelected).
    /// </summary>
    public class CurveChart : Chart, ICurvePointManipulator
    {
        private readonly ChartArea _area = new ChartArea();
        private readonly Series _series = new Series();
        private readonly Title _title = new Title();
        private readonly List<CurvePoint> _points = new List<CurvePoint>();
        private CurvePoint _selectedPoint;
        private byte _decimalPlacesX;
        private byte _decimalPlacesY;
        private uint _minimumX;
        private uint _maximumX;

        public event CurvePointDelegate PointSelected;
        public event CurvePointUpdateDelegate PointUpdate;

        public CurveChart()
        {
            ChartAreas.Add(_area);
            _series.ChartType = SeriesChartType.Line;
            _series.MarkerStyle = MarkerStyle.Circle;
            _series.MarkerSize = 7;
            Series.Add(_series);
            Titles.Add(_title);
        }

        public string Title { get { return _title.Text; } set { _title.Text = value; } }
        public string LabelX { get { return _area.AxisX.Title; } set { _area.AxisX.Title = value; } }
        public string LabelY { get { return _area.AxisY.Title; } set { _area.AxisY.Title = value; } }
        public byte DecimalPlacesX { get { return _decimalPlacesX; } set { _decimalPlacesX = value; Redraw(); } }
        public byte DecimalPlacesY { get { return _decimalPlacesY; } set { _decimalPlacesY = value; Redraw(); } }
        public uint MinimumX { get { return _minimumX; } set { _minimumX = value; Redraw(); } }
        public uint MaximumX { get { return _maximumX; } set { _maximumX = value; Redraw(); } }

        public void SelectPoint(CurvePoint Point)
        {
            _selectedPoint = Point;
            Redraw();
        }

        public void AddPoint(CurvePoint Point)
        {
            _points.Add(Point);
            Redraw();
        }

        public void AddPoints(List<CurvePoint> Points)
        {
            _points.AddRange(Points);
            Redraw();
        }

        public void RemovePoint(CurvePoint Point)
        {
            _points.Remove(Point);
            Redraw();
        }

        public void RemoveAllPoints()
        {
            _points.Clear();
            Redraw();
        }

        public void UpdatePoint(CurvePoint Point)
        {
            Redraw();
        }

        private void Redraw()
        {
            _series.Points.Clear();
            _points.Sort((a, b) => a.X.CompareTo(b.X));
            foreach (CurvePoint point in _points)
            {
                int index = _series.Points.AddXY(ConvertMethods.UInt32ToDecimal(point.X, DecimalPlacesX), ConvertMethods.Int32ToDecimal(point.Y, DecimalPlacesY));
                _series.Points[index].Tag = point;
                if (point == _selectedPoint)
                {
                    _series.Points[index].MarkerColor = Color.Red;
                    _series.Points[index].MarkerSize = 11;
                }
            }
            if (MaximumX > MinimumX)
            {
                _area.AxisX.Minimum = (double)ConvertMethods.UInt32ToDecimal(MinimumX, DecimalPlacesX);
                _area.AxisX.Maximum = (double)ConvertMethods.UInt32ToDecimal(MaximumX, DecimalPlacesX);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            HitTestResult hit = HitTest(e.X, e.Y);
            if (hit.ChartElementType == ChartElementType.DataPoint && PointSelected != null)
            {
                PointSelected(this, new CurvePointEventArgs((CurvePoint)_series.Points[hit.PointIndex].Tag));
            }
        }
    }
}
