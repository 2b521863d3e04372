/*
 * Edits a user curve held in a CfgUserCurve by changing its point list through the Points
 * property. X values are clamped to limits looked up in a primary-dimensions file for the curve's
 * logical input and application branch, and Y values are clamped to ±32767. The list is sorted by
 * X on import and after manipulator edits. Registered manipulators show the same points: the
 * manager pushes adds, removals, rebuilds and selections to them, and relays each one's edits and
 * selections to the others. The shared ignoreFeedbacks flag is raised during every push, so events
 * the manipulators raise back are dropped. Adds, removals, imports and accepted edits call Change
 * on the owning configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    class CurveManager
    {
        #region << private fields >>

        private byte decimalPlacesY;

        private string dimensionName;
        
        private CfgUserCurve cfgUserCurve;

        #endregion << private fields >>

        #region << constants >>

        /// <summary>
        /// Default Y decimal places, used when the curve has no custom dimension.
        /// </summary>
        const byte DECIMAL_PLACES_Y = 0;

        public const uint POINT_X_MIN = 0;

        /// <summary>
        /// Fallback upper X limit, returned by MaximumX when the primary-dimension lookup throws.
        /// </summary>
        public const uint POINT_X_MAX = 150000;

        public const short POINT_Y_MIN = -32767;

        public const short POINT_Y_MAX = +32767;

        /// <summary>
        /// The constructor pads the curve up to this count, and Remove refuses to go below it.
        /// </summary>
        public const byte MIN_NUM_POINTS = 2;

        #endregion << constants >>

        #region << Constructors >>

        /// <summary>
        /// Order matters here. PrimaryDimensions must be loaded before CorrectCfgPoints, because
        /// padding creates points whose X is clamped through the MinimumX and MaximumX lookups.
        /// Padding goes through Add, so a curve with fewer than two points is marked changed during
        /// construction. A null UserCurve throws ArgumentException.
        /// </summary>
        public CurveManager(CfgUserCurve UserCurve, string primaryDimensionsFile)
        {
            if (UserCurve == null)
            { 
                throw new ArgumentException("Invalid argument in \"UserCurveManager\"");
            }

            this.PrimaryDimensions = new PrimaryDimensions();
            this.PrimaryDimensions.LoadFromFile(primaryDimensionsFile);

            decimalPlacesY = DECIMAL_PLACES_Y;
            dimensionName = String.Empty;

            cfgUserCurve = UserCurve;               

            ParseCfgDimensionData();

            CorrectCfgPoints();
        }

        #endregion << Constructors >>

        #region << Public Properties >>

        public List<CurvePoint> Points
        {
            get 
            {
                return cfgUserCurve.Points;    
            }
        }
        
        public ushort Count
        {
            get 
            { 
                return (ushort)Points.Count;
            }
        }

        public ushort MinPoints
        {
            get 
            { 
                return CurveManager.MIN_NUM_POINTS;
            }
        }

        public ushort MaxPoints
        {
            get
            {
                return 32;
            }
        }



        /// <summary>
        /// Resolution of the primary-dimension entry matching the curve's logical input code and
        /// application branch; any exception during the lookup yields 1.
        /// </summary>
        public byte DecimalPlacesX
        {
            get 
            {
                try
                {
                    return this.PrimaryDimensions.Find((Byte)cfgUserCurve.LogicalInput.LogicalCode, cfgUserCurve.Cfg.Header.ApplicationBranch).Resolution;
                }
                catch (Exception)
                {
                    return 1;
                }
                
            }
        }

        public byte DecimalPlacesY
        {
            get
            {
                return decimalPlacesY;
            }
        }

        /// <summary>
        /// Same lookup as DecimalPlacesX; any exception yields an empty name.
        /// </summary>
        public string NameXAxis                        
        {
            get 
            { 
                try
                {
                    return this.PrimaryDimensions.Find((Byte)cfgUserCurve.LogicalInput.LogicalCode, cfgUserCurve.Cfg.Header.ApplicationBranch).Dimension; 
                }
                catch (Exception)
                {
                    return String.Empty;
                }
                

            }
        }

        public string NameYAxis
        {
            get
            {
                return dimensionName;
            }
        }

        /// <summary>
        /// Builds a new list on each call, holding the configuration's logical inputs that are
        /// analog and not hidden.
        /// </summary>
        public List<CfgLogicalInput> LogicalAnalogInputs
        {
            get
            {
                List<CfgLogicalInput> analogInptus = new List<CfgLogicalInput>();
                
                foreach (CfgLogicalInput Li in cfgUserCurve.Cfg.SubTables.LogicalInputs.Items)
                {
                    if (Li.IsAnalog && !Li.Hidden)
                    {
                        analogInptus.Add(Li);
                    }
                }

                return analogInptus;
            }
        }


        public PrimaryDimensions PrimaryDimensions
        {
            get;
            private set;
        }
        

        /// <summary>
        /// Low limit from the same lookup, or 0 if it throws.
        /// </summary>
        public uint MinimumX
        {
            get 
            {
                try
                {
                    return this.PrimaryDimensions.Find((Byte)cfgUserCurve.LogicalInput.LogicalCode, cfgUserCurve.Cfg.Header.ApplicationBranch).LowLimit;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        public uint MaximumX
        {
            get
            {
                try
                {
                    return this.PrimaryDimensions.Find((Byte)cfgUserCurve.LogicalInput.LogicalCode, cfgUserCurve.Cfg.Header.ApplicationBranch).HighLimit;
                }
                catch (Exception)
                {
                    return POINT_X_MAX;
                }
            }
        }

        #endregion << Public Properties >>

        #region << Public Methods >>

        /// <summary>
        /// Rescales every Y value from one decimal-place count to another with DecimalsConverter
        /// and casts the result back to Int16.
        /// </summary>
        private void UpdatePointsDecimals(List<CurvePoint> points, byte from, byte to)
        {
            foreach (CurvePoint p in points)
            {
                p.Y = (Int16)DecimalsConverter.ConvertInt(from, to, p.Y);
            }
        }

        /// <summary>
        /// Decimals and name are reset to their defaults before parsing, so a curve whose dimension
        /// is now null falls back to them. Stored Y values are then converted from the previous
        /// decimal count to the new one.
        /// </summary>
        public void UpdateDimensionAndResolution()
        {
            byte prevDecimals = decimalPlacesY;

            decimalPlacesY = DECIMAL_PLACES_Y;
            dimensionName = String.Empty;

            ParseCfgDimensionData();
            UpdatePointsDecimals(Points, prevDecimals, decimalPlacesY);
        }

        public bool Add(CurvePoint Point)
        {
            return m_AddPoint(Point);
        }

        /// <summary>
        /// Returns null when the curve already holds MaxPoints points.
        /// </summary>
        public CurvePoint AddNew()
        {
            CurvePoint newPoint = CreateNextPoint();
            if (Add(newPoint))
            {
                return newPoint;
            }
            return null;
        }

        /// <summary>
        /// Returns false without removing anything when MinPoints or fewer points remain.
        /// </summary>
        public bool Remove(CurvePoint Point)
        {
           return m_RemovePoint(Point);
        }

        public void RemoveAll()
        {
            m_RemoveAll();
        }

        public void SelectPoint(CurvePoint Point)
        {
            m_SelectPoint(Point);
        }

        /// <summary>
        /// Replaces the whole curve. Points beyond MaxPoints (32) are dropped and kept points are
        /// clamped in place. The list is then sorted by X, every manipulator is rebuilt, and the
        /// configuration is marked changed.
        /// </summary>
        public void ImportPoints(List<CurvePoint> PointsToImport)
        {
            Points.Clear();

            foreach (CurvePoint importedCP in PointsToImport)
            {
                if (Count < MaxPoints)
                {
                    importedCP.X = TrimAtLimitX(importedCP.X);
                    importedCP.Y = TrimAtLimitY(importedCP.Y);

                    Points.Add(importedCP);
                }
            }

            SortPoints(Points);

            m_Populate();

            OnCurveChanged();
        }

        public void PopulateAll()
        {
            m_Populate();
        }

        

        #endregion << Public Methods >>

        #region << Protected Methods >>

        /// <summary>
        /// Sortuje prvky v listu vzestupne podle osy X
        /// </summary>
        /// <param name="PointsToSort"></param>
        protected bool SortPoints(List<CurvePoint> PointsToSort)
        {
            bool changed = false;
            // OrderBy is stable, so points with equal X keep their relative order. A snapshot of
            // the old order is compared with the new one position by position with Equals. For X
            // values 5, 2, 9, the point that was first (X 5) no longer sits at index 0, so the
            // result is true.
            List<CurvePoint> tmp = new List<CurvePoint>(PointsToSort);
            List<CurvePoint> q = PointsToSort.OrderBy(a => a.X).ToList();

            PointsToSort.Clear();
            PointsToSort.AddRange(q);

            foreach (CurvePoint i in tmp)
            {
                if (!i.Equals(PointsToSort[tmp.IndexOf(i)]))
                {
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Vytvori novy bod pro pridani do zalozky Points.
        /// </summary>
        /// <returns></returns>
        protected CurvePoint CreateNextPoint()
        {
            // With no points the candidate is (0, 0). With one point it is one step to the right
            // at the same Y. With two or more it extends the line through the last two points:
            // (100, 10) and (200, 30) give (300, 50). Y is limited in int arithmetic before the
            // cast to short. X is finally clamped to MinimumX..MaximumX, so a curve already at
            // MaximumX gets a new point on that same X.
            uint nextX = 0;
            short nextY = 0;

            

            if (Count == 0)
            {
                nextX = 0;
                nextY = 0;

            }
            else if (Count == 1)
            {
                CurvePoint last = Points[Count - 1];

                nextX = last.X + 1;
                nextY = last.Y;
            }

            if (Count >= 2)
            {
                CurvePoint last1 = Points[Count - 1];
                CurvePoint last2 = Points[Count - 2];

                nextX = last1.X * 2 - last2.X;
                nextY = (short)Math.Max(POINT_Y_MIN, Math.Min(POINT_Y_MAX, last1.Y * 2 - last2.Y));
            }

            return new CurvePoint()
            {
                X = (uint)TrimAtLimitX(nextX),
                Y = TrimAtLimitY(nextY)
            };
        }

        /// <summary>
        /// Each call performs two primary-dimension lookups. If the minimum exceeds the maximum,
        /// the maximum wins because it is checked last.
        /// </summary>
        protected uint TrimAtLimitX(uint NewX)
        {
            if (NewX < MinimumX)
            {
                NewX = MinimumX;
            }

            if (NewX > MaximumX)
            {
                NewX = MaximumX;
            }

            return NewX;
        }

        /// <summary>
        /// Because the limits are ±32767 and the type is short, only -32768 is actually changed.
        /// </summary>
        protected short TrimAtLimitY(short NewY)
        {
            if (NewY < CurveManager.POINT_Y_MIN)
            {
                NewY = CurveManager.POINT_Y_MIN;
            }

            if (NewY > CurveManager.POINT_Y_MAX)
            {
                NewY = CurveManager.POINT_Y_MAX;
            }

            return NewY;

        }

        /// <summary>
        /// Kontorluje pocet bodu v der uzivatelske krivce. V pripade, ze je nastaveno mene nez CurveManager.MIN_NUM_POINTS, zakomnina
        /// body do nasatveni nutneho minima.
        /// </summary>
        protected void CorrectCfgPoints()
        {
            // The loop ends because Add fails only at MaxPoints, which is above MinPoints.
            while (Count < MinPoints)
            {
                CurvePoint newPoint = CreateNextPoint();
                Add(newPoint);
            }
        }

        #endregion << Private Methods >>

        #region << IFace Methods >>

        /// <summary>
        /// Views of the same point list; each one receives every push from the manager and has its
        /// events relayed to the others.
        /// </summary>
        List<ICurvePointManipulator> manipulators = new List<ICurvePointManipulator>();

        public void RegisterManipulator(ICurvePointManipulator Manipulator)
        {
            manipulators.Add(Manipulator);
            Manipulator.PointSelected += new CurvePointDelegate(Manipulator_PointSelected);
            Manipulator.PointUpdate += new CurvePointUpdateDelegate(Manipulator_PointUpdate);
        }

        /// <summary>
        /// The requested coordinates are clamped, and if they equal the point's current values
        /// nothing happens. Otherwise the point is updated before sorting, since sorting uses X. A
        /// reorder rebuilds every manipulator and reselects the point, while an unchanged order
        /// pushes only this point to the manipulators other than the sender.
        /// </summary>
        private void Manipulator_PointUpdate(object sender, CurvePointUpdateEventArgs Args)
        {            
            if (!ignoreFeedbacks)
            {
                uint nx = TrimAtLimitX(Args.NewX);
                short ny = TrimAtLimitY(Args.NewY);

                if (Args.Point.X != nx || Args.Point.Y != ny)
                {
                    Args.Point.X = nx;
                    Args.Point.Y = ny;

                    if (SortPoints(Points))
                    {
                        m_Populate();
                        m_SelectPoint(Args.Point);
                    }
                    else
                    {
                        ignoreFeedbacks = true;
                        foreach (ICurvePointManipulator manipulator in manipulators)
                        {
                            if (manipulator.Equals(sender))
                                continue;

                            manipulator.UpdatePoint(Args.Point);
                        }
                        ignoreFeedbacks = false;
                    }
                    OnCurveChanged();
                }
            }
        }

        /// <summary>
        /// Relays a selection to every manipulator except the one that raised it, with feedback
        /// suppressed so their own selection events are not echoed back.
        /// </summary>
        private void Manipulator_PointSelected(object sender, CurvePointEventArgs Args)
        {
            if (!ignoreFeedbacks)
            {
                ignoreFeedbacks = true;
                foreach (ICurvePointManipulator manipulator in manipulators)
                {
                    if (manipulator.Equals(sender))
                        continue;

                    manipulator.SelectPoint(Args.Point);
                }
                ignoreFeedbacks = false;
            }
        }

        #endregion << IFace Methods >>

        #region Point Feedbacks

        /// <summary>
        /// Set while the manager pushes to manipulators. Both event handlers do nothing while it is
        /// true, which keeps those pushes from re-entering the handlers.
        /// </summary>
        bool ignoreFeedbacks = false;


        #endregion Point Feedbacks

        #region << manipulators commands >>

        /// <summary>
        /// Clears and refills every manipulator with the full list, then selects the last point if
        /// there is one.
        /// </summary>
        protected void m_Populate()
        {
            ignoreFeedbacks = true;
            foreach (ICurvePointManipulator manipulator in manipulators)
            {
                manipulator.RemoveAllPoints();
                manipulator.AddPoints(Points);

                if (Count > 0)
                {
                    manipulator.SelectPoint(Points[Count - 1]);
                }
            }
            ignoreFeedbacks = false;
        }

        /// <summary>
        /// Appends the point to the end without sorting, then adds and selects it in each
        /// manipulator; fails only once MaxPoints is reached.
        /// </summary>
        protected bool m_AddPoint(CurvePoint Point)
        {
            if (Count < MaxPoints)
            {
                ignoreFeedbacks = true;                
                Points.Add(Point);
                foreach (ICurvePointManipulator manipulator in manipulators)
                {                    
                    manipulator.AddPoint(Point);                    
                    manipulator.SelectPoint(Point);
                }
                ignoreFeedbacks = false;
                OnCurveChanged();
                return true;
            }
            return false;
        }

        protected bool m_RemovePoint(CurvePoint Point)
        {
            if (Count > MinPoints)
            {
                ignoreFeedbacks = true;
                Points.Remove(Point);
                foreach (ICurvePointManipulator manipulator in manipulators)
                {
                    manipulator.RemovePoint(Point);                                        
                }
                ignoreFeedbacks = false;
                OnCurveChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike Remove, this ignores MinPoints and can leave the curve empty.
        /// </summary>
        protected void m_RemoveAll()
        {
            ignoreFeedbacks = true;
            Points.Clear();
            foreach (ICurvePointManipulator manipulator in manipulators)
            {
                manipulator.RemoveAllPoints();
            }            
            ignoreFeedbacks = false;
            OnCurveChanged();
        }

        protected void m_SelectPoint(CurvePoint Point)
        {
            ignoreFeedbacks = true;
            foreach (ICurvePointManipulator manipulator in manipulators)
            {
                manipulator.SelectPoint(Point);
            }
            ignoreFeedbacks = false;
        }
        #endregion << manipulators commands >>

        /// <summary>
        /// Overwrites the decimals and name only when the curve has a dimension, so callers reset
        /// the defaults first.
        /// </summary>
        protected void ParseCfgDimensionData()
        {
            CustomDimension dim = cfgUserCurve.Dimension;
            if (dim != null)
            {
                decimalPlacesY = dim.DecimalPlaces;
                dimensionName = dim.ToString();
            }
        }

        /// <summary>
        /// A curve without an owning configuration is edited without any change notification.
        /// </summary>
        protected void OnCurveChanged()
        {
            if (cfgUserCurve.Cfg != null)
            {
                cfgUserCurve.Cfg.Change();
                
            }
        }
    }




}
