/*
 * Reads one J1939 value's control specification from the attributes of an XML element, after the
 * base class has loaded its shared part. Type, Kind and Calc are null when their attributes are
 * absent or cannot be parsed. Bad text there does not abort the load. Kind accepts either a
 * J1939ValueFormat.FormatKind name or text converted by InputFormat.ToByte. The four x1/x2/y1/y2
 * attributes together form an optional CalcDefinition.
 */
using System;
using System.Xml;
using FenteVo.Cooperation;

namespace FenteVo.Library.EngineControlUnit
{
  public class J1939ValueContrSpec : J1939ContrSpec
  {
    #region Public Properties
    public int? ComObj { get; private set; }

    public int? LogicalIoIndex { get; private set; }

    public byte? BitIndex { get; internal set; }

    public byte? BitsCount { get; internal set; }

    public ushort? Constant { get; internal set; }

    public bool? Visible { get; internal set; }

    public J1939Value.ValueType? Type { get; internal set; }

    public bool? LogicalIoRequired { get; internal set; }

    public int? PhysIOIndex { get; internal set; }

    public string HistAbbr { get; internal set; }

    public string Name { get; internal set; }

    public byte? Kind { get; internal set; }

    public decimal? Factor { get; internal set; }

    public int? Offset { get; internal set; }

    public CalcDefinition Calc { get; internal set; }
    #endregion

    #region Public Functions
    public override void LoadFromXml(System.Xml.XmlNode node)
    {
      // The base class loads first, so the shared J1939ContrSpec fields are filled before this
      // class reads its own attributes.
      base.LoadFromXml(node);

      ComObj = node.Attributes["comobj"].AsInt32(null);

      LogicalIoIndex = node.Attributes["logioindex"].AsInt32(null);

      BitIndex = node.Attributes["bitindex"].AsByte(null);
      BitsCount = node.Attributes["numbits"].AsByte(null);
      Constant = node.Attributes["const"].AsUInt16(null);
      Visible = node.Attributes["visible"].AsBool(null);
      // Enum.Parse accepts a case-sensitive member name or a numeric string. An unknown name
      // throws, and the catch turns that into a null Type so the rest of the element still loads.
      var attr = node.Attributes["type"];
      if(attr == null) Type = null;
      else
      {
        try
        {
          var value = attr.Value;
          var kind = (J1939Value.ValueType)Enum.Parse(typeof(J1939Value.ValueType), value);
          Type = kind;
        }
        catch { Type = null; }
      }
      LogicalIoRequired = node.Attributes["logioreq"].AsBool(null);
      PhysIOIndex = node.Attributes["physioindex"].AsInt32(null);

      // abbr takes precedence, and hist is read only when abbr yields null.
      HistAbbr = node.Attributes["abbr"].AsString(null);
      if(HistAbbr == null)
        HistAbbr = node.Attributes["hist"].AsString(null);

      Name = node.Attributes["name"].AsString(null);

      attr = node.Attributes["kind"];
      if(attr == null) Kind = null;
      else
      {
        try
        {
          var value = attr.Value;
          byte kind;
          // Enum.IsDefined matches names exactly, so "const" and its alias "Constant" both become
          // 3. Other text, such as "5", goes to InputFormat.ToByte, and any exception there leaves
          // Kind null.
          if(Enum.IsDefined(typeof(J1939ValueFormat.FormatKind), value))
            kind = (byte)Enum.Parse(typeof(J1939ValueFormat.FormatKind), value);
          else
            kind = InputFormat.ToByte(value);
          Kind = kind;
        }
        catch { Kind = null; }
      }

      Factor = node.Attributes["factor"].AsDecimal(null);
      Offset = node.Attributes["offset"].AsInt32(null);
      Calc = ReadCalcDefinition(node.Attributes);
    }
    #endregion

    #region Private Functions
    CalcDefinition ReadCalcDefinition(XmlAttributeCollection xmlAttributeCollection)
    {
      var x1 = xmlAttributeCollection["x1"];
      var x2 = xmlAttributeCollection["x2"];
      var y1 = xmlAttributeCollection["y1"];
      var y2 = xmlAttributeCollection["y2"];

      // All four points are required; if any attribute is missing, Calc is null.
      if(x1 != null && x2 != null && y1 != null && y2 != null)
      {
        try
        {
          // XmlConvert.ToInt16 throws on non-integer or out-of-range text (x1="40000" exceeds
          // 32767), and the catch returns null, so a bad definition never yields a CalcDefinition.
          short tx1 = XmlConvert.ToInt16(x1.Value);
          short tx2 = XmlConvert.ToInt16(x2.Value);
          short ty1 = XmlConvert.ToInt16(y1.Value);
          short ty2 = XmlConvert.ToInt16(y2.Value);

          CalcDefinition calc = new CalcDefinition(tx1, tx2, ty1, ty2);

          return calc;
        }
        catch
        {
          return null;
        }
      }
      else
        return null;
    }
    #endregion
  }
}
