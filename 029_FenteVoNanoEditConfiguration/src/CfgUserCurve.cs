/*
 * Holds one user curve: up to 32 points, each an unsigned X and a signed Y, plus the code of the
 * logical input it is tied to and a flag that chooses which of two dimensions it uses. The curve
 * is read and written as a fixed-size binary record or as XML elements. Its derived members look
 * up related objects through the owning table's configuration: the logical input, its dimension
 * among built-in or user dimensions, and a label from the user texts keyed by the curve's
 * position.
 */
using System.IO;
using System.Linq;
using System.Xml;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// A single curve point; the field widths match the binary record, a 32-bit X and a 16-bit Y.
    /// </summary>
    public class CurvePoint 
    {
        public uint X;
        public short Y;

        public CurvePoint()
        {
            X = 0;
            X = 0;
        }

        public CurvePoint(uint X, short Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public void Init(uint X, short Y)
        {
            this.X = X;
            this.Y = Y;
        }
    }

    /// <summary>
    /// User curve
    /// </summary>
    public class CfgUserCurve: ICfgSubTableItem
    {
        /// <summary>
        /// Maximal points count in user curve
        /// </summary>
        public const byte MaxPointsCount = 32;

        /// <summary>
        /// Not configured LAI
        /// </summary>
        public const byte NotConfiguredLai = 255;

        private CfgUserCurves parent;

        /// <summary>
        /// Defaukt constructor
        /// </summary>
        /// <param name="Parent"></param>
        public CfgUserCurve(CfgUserCurves Parent)
        {
            Points = new System.Collections.Generic.List<CurvePoint>();
            parent = Parent;
        }

        /// <summary>
        /// Returns curve name
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Load curve from binary configuration file
        /// </summary>
        /// <param name="Stream"></param>
        public void ReadFromStream(MemoryStream Stream)
        {
            BinaryReader Reader = new BinaryReader(Stream);

            // The first byte packs the point count in bits 0-6 and the alternative-dimension flag
            // in bit 7; e.g. 0x85 gives 5 points with the flag set. A count above 32 is cut to 32.
            byte pointsCountAndAlternativeDimension = Reader.ReadByte();
            int pointsCount = (pointsCountAndAlternativeDimension & 0x7F);
            if (pointsCount > MaxPointsCount)
            {
                pointsCount = MaxPointsCount;
            }
            AlternativeDimension = ((pointsCountAndAlternativeDimension >> 7) & 1) > 0;

            LogicalInputCode = Reader.ReadByte();
            // All 32 X slots and then all 32 Y slots are always read, so the record is 194 bytes
            // whatever the count, and the stream ends up after the whole record; only the first
            // pointsCount pairs become points.
            uint[] x = new uint[MaxPointsCount];
            short[] y = new short[MaxPointsCount];
            for (int i = 0; i < MaxPointsCount; i++)
            {
                x[i] = Reader.ReadUInt32();
            }
            for (int i = 0; i < MaxPointsCount; i++)
            {
                y[i] = Reader.ReadInt16();
            }
            for (int i = 0; i < pointsCount; i++)
            {
                // Points are appended, so reading into a curve that already has points adds to
                // them.
                Points.Add(new CurvePoint(x[i], y[i]));
            }            
        }

        /// <summary>
        /// Save user cuves to binary configuration file
        /// </summary>
        /// <param name="Stream"></param>
        public void SaveToStream(MemoryStream Stream)
        {
            BinaryWriter Writer = new BinaryWriter(Stream);

            // Packs the flag into bit 7 and the count into the low bits, the inverse of
            // ReadFromStream; e.g. 3 points with the flag set give 0x83.
            byte pointsCountAndAlternativeDimension = (byte)(((AlternativeDimension ? 1 : 0) << 7) | Points.Count);
            Writer.Write(pointsCountAndAlternativeDimension);
                
            Writer.Write(LogicalInputCode);
            // The fixed arrays keep the record at 32 slots, so Points.Count must not exceed 32;
            // slots past the count are written as zero.
            uint[] x = new uint[MaxPointsCount];
            short[] y = new short[MaxPointsCount];

            for (int i = 0; i < Points.Count; i++)
            {
                x[i] = Points[i].X;
                y[i] = Points[i].Y;
            }

            foreach (uint coord in x) 
            {
                Writer.Write(coord);
            }
            foreach (short coord in y)
            {
                Writer.Write(coord);
            }
        }

        /// <summary>
        /// Load user curve from XML configuration
        /// </summary>
        /// <param name="Node"></param>
        public void ReadFromXml(XmlNode Node)
        {
            // A missing attribute or a missing Points child makes this throw; the points found are
            // appended to the existing list, without the 32-point cap used for binary data.
            LogicalInputCode = XmlConvert.ToByte(Node.Attributes["LogicalInputCode"].Value);
            AlternativeDimension = XmlConvert.ToBoolean(Node.Attributes["AlternativeDimension"].Value);
            XmlNode pointsNode = Node.SelectSingleNode("Points");
            pointsNode = pointsNode.FirstChild;
            while (pointsNode != null)
            {
                CurvePoint point = new CurvePoint();
                point.X = XmlConvert.ToUInt32(pointsNode.Attributes["X"].Value);
                point.Y = XmlConvert.ToInt16(pointsNode.Attributes["Y"].Value);
                Points.Add(point);
                pointsNode = pointsNode.NextSibling;
            }
        }

        /// <summary>
        /// Store user curves to XML configuration
        /// </summary>
        /// <param name="Writer"></param>
        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("UserCurve");            
            Writer.WriteAttributeString("LogicalInputCode", XmlConvert.ToString(LogicalInputCode));
            Writer.WriteAttributeString("AlternativeDimension", XmlConvert.ToString(AlternativeDimension));
            Writer.WriteStartElement("Points");
            // Writes the points in list order, so reading the XML back restores the same order.
            for (int Point = 0; Point < PointsCount; Point++)
            {
                Writer.WriteStartElement("Point");
                Writer.WriteAttributeString("X", XmlConvert.ToString(Points[Point].X));
                Writer.WriteAttributeString("Y", XmlConvert.ToString(Points[Point].Y));
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Number of points
        /// </summary>
        public byte PointsCount
        {
            get
            {
                // Cast to byte, so the value is exact only up to 255 points.
                return (byte)Points.Count;
            }
        }

        /// <summary>
        /// Points list
        /// </summary>
        public System.Collections.Generic.List<CurvePoint> Points
        {
            get;
            set;
        }

        /// <summary>
        /// LAI number (usually input)
        /// </summary>
        public byte LogicalInputCode
        {
            get;
            set;
        }

        /// <summary>
        /// LAI object (usually input)
        /// </summary>
        public CfgLogicalInput LogicalInput
        {
            get
            {
                // Looked up by code in the logical-inputs table on every access; that table must
                // be supported.
                return Cfg.SubTables.LogicalInputs.GetLogicalInput(LogicalInputCode);
            }
            set
            {
                // Clearing the input stores 255, the not-configured marker.
                if (value == null)
                {
                    LogicalInputCode = NotConfiguredLai;
                }
                else
                {
                    LogicalInputCode = (byte)value.LogicalCode;
                }
            }
        }

        /// <summary>
        /// Dimension of curve
        /// </summary>
        public CustomDimension Dimension
        {
            // Returns null when there is no input or the input code is 0. Built-in dimensions of
            // the input's dimension group are tried first; if fewer than two match, the user
            // dimensions table is searched instead. A dimension is returned only when at least two
            // match: the second one if AlternativeDimension is set, otherwise the first. One match
            // or none gives null.
            get
            {
                // Not configured LAI
                if (LogicalInput == null || (byte)LogicalInput.LogicalCode == 0)
                {
                    return null;
                }
              
                // Standard curves
                System.Collections.Generic.IEnumerable<CustomDimension> dimensions = Cfg.Dimensions.Where(dimension => dimension.Group.Equals(LogicalInput.DimensionGroup));
              
                // Search for custom curves
                if (dimensions.Count() < 2)
                {
                    dimensions = Cfg.SubTables.UserDimensions.Items.Where(
                        dimension => dimension.Group.Equals(LogicalInput.DimensionGroup));    
                }

                // There are two dimensions for one LAI
                if (dimensions.Count() > 1)
                {
                    if (AlternativeDimension)
                    {
                        return dimensions.ElementAt(1);
                    }
                    return dimensions.First();
                }
                return null;
            }
        }

        /// <summary>
        /// Dimension of curve - user dimension object
        /// </summary>
        public CfgUserDimension UserDimension
        {
            get
            {
                CustomDimension dimension = Dimension;
                // Non-null only when the chosen dimension came from the user dimensions table.
                if (dimension is CfgUserDimension)
                {
                    return (CfgUserDimension)dimension;
                }
                return null;
            }
        }

        /// <summary>
        /// True when curves uses orange custom dimension (second one)
        /// </summary>
        public bool AlternativeDimension
        {
            get;
            set;
        }

        /// <summary>
        /// Resource list object
        /// </summary>
        public InteliNanoCfg Cfg
        {
            get
            {
                return parent.Cfg;
            }
        }

        /// <summary>
        /// Curve index
        /// </summary>
        public int Index
        {
            get
            {
                // Position in the parent's list, or -1 if the curve is not in it; the value shifts
                // when earlier curves are removed.
                return parent.Items.IndexOf(this);
            }
        }

        /// <summary>
        /// Curve name (label)
        /// </summary>
        public string Name
        {
            get
            {
                // The label is the user text whose key is urc plus the index, e.g. urc2 for the
                // third curve, so the name follows the curve's position.
                return Cfg.UserTexts.GetText("urc" + Index);
            }
        }

        /// <summary>
        /// Minimum X value.
        /// </summary>
        public uint MinimumX
        {
           get
           {
                // Casting to uint? makes Min return null on an empty list, which becomes 0 instead
                // of throwing.
                return Points.Select(cPoint => (uint?)cPoint.X).Min() ?? 0;
           }
        }

        /// <summary>
        /// Maximum X value.
        /// </summary>
        public uint MaximumX
        {
            get
            {
                // Uses the same empty-list handling as MinimumX.
                return Points.Select(cPoint => (uint?)cPoint.X).Max() ?? 0;
            }
        }
    }
}
