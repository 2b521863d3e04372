using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using FenteVo.NanoEdit.Programmer;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    static class PrimaryDimensionsTags
    {
       public static string Dimension = "dimension";
       public static string LogicalIO = "logicalio";
    }

    static class PrimaryDimensionsAttributes
    {
        public static string Code = "code";
        public static string DecimalPlaces = "decimalplaces";
        public static string From = "from";
        public static string To = "to";
        public static string Branch = "br";
        public static string Dimension = "dim";
    }

    /// <summary>
    /// Logical IO that defines a curve primary dimension.
    /// </summary>
    public class PrimaryDimensionLogicalIO
    {
        /// <summary>
        /// Branch code .. undefined branch (value valid for all)
        /// </summary>
        public const short UndefinedBranch = -1;

        /// <summary>
        /// Load logical IO definition.
        /// </summary>
        /// <param name="node"></param>
        public void LoadFromXml(XmlNode node)
        {
            // The code attribute is required: a missing attribute or a value outside 0..255 throws
            // and aborts the whole load, unlike the branch below.
            Code = System.Xml.XmlConvert.ToByte(node.Attributes[PrimaryDimensionsAttributes.Code].Value);

            // A missing, empty or non-numeric branch attribute is not an error; the IO then
            // matches any branch through UndefinedBranch.
            try
            {
                Branch = System.Xml.XmlConvert.ToInt16(node.Attributes[PrimaryDimensionsAttributes.Branch].Value);
            }
            catch (Exception)
            {
                // UndefinedBranch is also what a missing "br" attribute maps to, so "br=-1" and no
                // attribute load the same.
                Branch = UndefinedBranch;
            }
        }

        /// <summary>
        /// Logicale IO branch
        /// </summary>
        public Int16 Branch { get; private set; }

        /// <summary>
        /// Logicale IO code
        /// </summary>
        public Byte Code { get; private set; }
    }

    /// <summary>
    /// List of primary dimension logical IOs.
    /// </summary>
    public class PrimaryDimensionLogicalIOs : List<PrimaryDimensionLogicalIO>
    {
        /// <summary>
        /// Load logical IOs from XML.
        /// </summary>
        /// <param name="node"></param>
        public void LoadFromXml(XmlNode node)
        {
            // Reloading replaces the list rather than appending to it.
            this.Clear();

            node = node.FirstChild;
            while (node != null)
            {
                // Only direct child elements are read; comments, text and whitespace nodes are
                // skipped, and nested elements are not searched.
                if (node.NodeType == XmlNodeType.Element)
                {
                    // The tag match is case-sensitive, so "LogicalIO" would be ignored silently.
                    if (node.Name == PrimaryDimensionsTags.LogicalIO)
                    {
                        PrimaryDimensionLogicalIO l = new PrimaryDimensionLogicalIO();
                        l.LoadFromXml(node);
                        this.Add(l);
                    }
                }

                node = node.NextSibling;
            }

        }

        /// <summary>
        /// Find logical IO with specified code and branch.
        /// </summary>
        /// <param name="logicalIOCode">Logical IO code.</param>
        /// <param name="branch">Logical IO branch.</param>
        /// <returns>Logical IO or null if logical IO is notin the collection</returns>
        public PrimaryDimensionLogicalIO Find(byte logicalIOCode, short branch)
        {
            // First() throws when nothing matches; the catch turns that into null, so null means
            // "no match", and the first of several duplicates wins.
            try
            {
                return this.Where(logicalIO => logicalIO.Code == logicalIOCode && logicalIO.Branch == branch).First();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Check if Logical IO with specified code and branch exists in the collection.
        /// </summary>
        /// <param name="logicalIOCode">Logical IO code.</param>
        /// <param name="branch">Logical IO branch.</param>
        /// <returns><c>true</c> when found <c>false</c> when not found</returns>
        public bool Exists(byte logicalIOCode, short branch)
        {
            return Find(logicalIOCode, branch) != null;
        }
    }

    /// <summary>
    /// Controller curve primary dimension properties.
    /// </summary>
    public class PrimaryDimension
    {
        /// <summary>
        /// LogicalIOs is created here so it is never null, even before LoadFromXml runs.
        /// </summary>
        public PrimaryDimension()
        {
            this.LogicalIOs = new PrimaryDimensionLogicalIOs();
        }

        /// <summary>
        /// Load curve primary dimension defifnition.
        /// </summary>
        /// <param name="node"></param>
        public void LoadFromXml(XmlNode node)
        {
            // The "dim" attribute is required; without it the load fails with an exception.
            this.Dimension = node.Attributes[PrimaryDimensionsAttributes.Dimension].Value;

            try
            {
                // Decimal places default to 0 when the attribute is missing or not a valid byte.
                this.Resolution = System.Xml.XmlConvert.ToByte(node.Attributes[PrimaryDimensionsAttributes.DecimalPlaces].Value);
            }
            catch
            {
                this.Resolution = (byte)0;
            }

            try
            {
                // A missing or invalid "from" gives 0 and a missing or invalid "to" gives
                // UInt32.MaxValue, so an unset limit places no bound on that side.
                this.LowLimit = System.Xml.XmlConvert.ToUInt32(node.Attributes[PrimaryDimensionsAttributes.From].Value);
            }
            catch
            {
                this.LowLimit = (uint)0;
            }

            try
            {
                this.HighLimit = System.Xml.XmlConvert.ToUInt32(node.Attributes[PrimaryDimensionsAttributes.To].Value);
            }
            catch
            {
                this.HighLimit = (uint)UInt32.MaxValue;
            }

            // The logical IOs are the child elements of this same dimension node.
            this.LogicalIOs.LoadFromXml(node);
        }


        /// <summary>
        /// Name of the dimension .. displayed in table edit.
        /// </summary>
        public String Dimension { get; private set; }
        
        /// <summary>
        /// Number of decimal places in value
        /// </summary>
        public Byte Resolution { get; private set; }

        /// <summary>
        /// The lowest value that can be entered in the curve dimension
        /// </summary>
        public UInt32 LowLimit { get; private set; }

        /// <summary>
        /// The highest value that can be entered in the curve dimension
        /// </summary>
        public UInt32 HighLimit { get; private set; }

        /// <summary>
        /// List of logical IOs that define this primary dimension.
        /// </summary>
        public PrimaryDimensionLogicalIOs LogicalIOs { get; private set; }
    }

    /// <summary>
    /// List of curve primary dimensions.
    /// </summary>
    public class PrimaryDimensions : List<PrimaryDimension>
    {
        /// <summary>
        /// Load curve primary dimensionsdefifnition from XML.
        /// </summary>
        /// <param name="node"></param>
        private void LoadFromXml(XmlNode node)
        {
            // Only direct children of the document element named "dimension" become dimensions;
            // everything else is skipped.
            this.Clear();

            node = node.FirstChild;
            while (node != null)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    if (node.Name == PrimaryDimensionsTags.Dimension)
                    {
                        PrimaryDimension dimension = new PrimaryDimension();
                        dimension.LoadFromXml(node);
                        this.Add(dimension);
                    }
                }

                node = node.NextSibling;
            }
        }

        /// <summary>
        /// Load dimensions file from xml file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void LoadFromFile(string fileName)
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // Errors from the file system or from malformed XML reach the caller unchanged.
            xmlDoc.Load(fileName);
            this.LoadFromXml(xmlDoc.DocumentElement);
        }

        /// <summary>
        /// Find dimension for logical IO with specified code and branch.
        /// <para>If there is not such logical IO with specified code and branch searches for logical IO with code and undefined branch and returns first dimension possible.</para>
        /// </summary>
        /// <param name="logicalIOCode">Logical IO code.</param>
        /// <param name="branch">Logical IO branch.</param>
        /// <returns>Dimension or null if not found</returns>
        public PrimaryDimension Find(byte logicalIOCode, byte branch)
        {
            // An exact code and branch match has priority over an IO with an undefined branch.
            var list = this.Where(dimension => dimension.LogicalIOs.Exists(logicalIOCode, branch));

            if(list.Count()>0)
                return list.First();

            // Fallback: a dimension whose IO has the same code with branch -1 applies to every
            // branch.
            list = this.Where(dimension => dimension.LogicalIOs.Exists(logicalIOCode, PrimaryDimensionLogicalIO.UndefinedBranch));

            if (list.Count() > 0)
                return list.First();

            return null;
        }
    }
}
