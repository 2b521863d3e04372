/*
 * Holds one user curve and moves it to and from a file of its own. LoadFromXML checks, in order,
 * that the file exists, that it parses, that the root is named "curve" and that the version
 * matches. Only then does it read the attributes and points, turning parse and range errors into
 * XMLCurve exceptions. SaveToXML writes the same element and attribute names, so a saved curve
 * loads back with the same values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FenteVo.NanoEdit.Configuration;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    /// <summary>
    /// A user curve in a file of its own, for export and import:
    /// &lt;curve version="1" name="" dimensionx="" dimensiony="" decimalplacesx=""
    /// decimalplacesy=""&gt;&lt;point x="" y=""/&gt;…&lt;/curve&gt;, the values as whole numbers in
    /// units of the last decimal place.
    /// </summary>
    public class XMLCurve
    {
        /// <summary>
        /// Written by SaveToXML, and the only version LoadFromXML accepts.
        /// </summary>
        private const string Version = "1";

        /// <summary>
        /// No property starts null, so a new curve can be saved or measured at once.
        /// </summary>
        public XMLCurve()
        {
            Name = string.Empty;
            DimensionX = string.Empty;
            DimensionY = string.Empty;
            Points = new List<CurvePoint>();
        }

        public string Name { get; set; }
        public string DimensionX { get; set; }
        public string DimensionY { get; set; }
        public byte DecimalPlacesX { get; set; }
        public byte DecimalPlacesY { get; set; }
        public List<CurvePoint> Points { get; set; }

        /// <summary>
        /// The smallest X of the points, 0 without points.
        /// </summary>
        public uint MinimumX
        {
            // Example: points at X 10, 30 and 20 give 10. The empty case returns 0, because Min
            // throws on an empty sequence.
            get { return Points.Count == 0 ? 0 : Points.Min(p => p.X); }
        }

        /// <summary>
        /// The largest X of the points, 0 without points.
        /// </summary>
        public uint MaximumX
        {
            get { return Points.Count == 0 ? 0 : Points.Max(p => p.X); }
        }

        public void LoadFromXML(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new XMLCurveFileNotExistException();
            }
            XmlElement curve;
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, no external entities or DTDs referenced by the file are
                // fetched.
                document.XmlResolver = null;
                document.Load(fileName);
                curve = document.DocumentElement;
            }
            catch (XmlException)
            {
                // Only XmlException is translated; other exceptions from Load, such as read
                // failures, pass through unchanged.
                throw new XMLCurveFileCorruptedException();
            }
            if (curve.Name != "curve")
            {
                throw new XMLCurveFileCorruptedException();
            }
            // A missing attribute reads as an empty string, so it fails here as a wrong version.
            if (curve.GetAttribute("version") != Version)
            {
                throw new XMLCurveIncorrectVersion();
            }
            // Properties are replaced one by one, so a failure part way leaves those read so far
            // already changed.
            try
            {
                Name = curve.GetAttribute("name");
                DimensionX = curve.GetAttribute("dimensionx");
                DimensionY = curve.GetAttribute("dimensiony");
                // An empty or non-numeric value throws FormatException; a value outside 0..255,
                // such as 256, throws OverflowException. Both end up as
                // XMLCurveFileCorruptedException.
                DecimalPlacesX = XmlConvert.ToByte(curve.GetAttribute("decimalplacesx"));
                DecimalPlacesY = XmlConvert.ToByte(curve.GetAttribute("decimalplacesy"));
                // A new list is built, so a list taken from Points before loading is left as it
                // was.
                Points = new List<CurvePoint>();
                foreach (XmlElement point in curve.SelectNodes("point"))
                {
                    // Y must fit a 16-bit signed value: "40000" overflows and the file counts as
                    // corrupted. X must fit an unsigned 32-bit value.
                    Points.Add(new CurvePoint(XmlConvert.ToUInt32(point.GetAttribute("x")), XmlConvert.ToInt16(point.GetAttribute("y"))));
                }
            }
            catch (FormatException)
            {
                throw new XMLCurveFileCorruptedException();
            }
            catch (OverflowException)
            {
                throw new XMLCurveFileCorruptedException();
            }
        }

        public void SaveToXML(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
            // The writer creates or overwrites the file and is closed when the using block ends.
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("curve");
                writer.WriteAttributeString("version", Version);
                writer.WriteAttributeString("name", Name);
                writer.WriteAttributeString("dimensionx", DimensionX);
                writer.WriteAttributeString("dimensiony", DimensionY);
                writer.WriteAttributeString("decimalplacesx", XmlConvert.ToString(DecimalPlacesX));
                writer.WriteAttributeString("decimalplacesy", XmlConvert.ToString(DecimalPlacesY));
                foreach (CurvePoint point in Points)
                {
                    writer.WriteStartElement("point");
                    // Values are written as the same whole numbers that loading reads, so save and
                    // load keep them exactly.
                    writer.WriteAttributeString("x", XmlConvert.ToString(point.X));
                    writer.WriteAttributeString("y", XmlConvert.ToString(point.Y));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
