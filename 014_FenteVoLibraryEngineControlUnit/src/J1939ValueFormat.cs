/*
 * Models the display formats of a J1939 value and loads them from XML. J1939ValueFormats is a list
 * owned by a J1939Value, and its LoadFromXml walks the altformat child elements. For each one,
 * AddFormat creates a J1939ValueFormat that points back to the list, fills it from the element's
 * attributes and appends it. GetFirstFormat then selects a format by unit type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using FenteVo.Cooperation;

namespace FenteVo.Library.EngineControlUnit
{
  public class J1939ValueFormat
  {
    public J1939ValueFormat(J1939ValueFormats parent)
    {
      Formats = parent;
    }

    public J1939ValueFormats Formats { get; private set; }
    public FormatKind Kind { get; internal set; }

    public string Dimension { get; internal set; }
    public byte DecimalPlaces { get; internal set; }
    public double LowLimit { get; internal set; }
    public double HighLimit { get; internal set; }

    public int LowLimitAsInt { get => ConvertLimitToInt(LowLimit); }
    public int HighLimitAsInt { get => ConvertLimitToInt(HighLimit); }
    public decimal Factor { get; internal set; }
    public int Offset { get; internal set; }
    public UnitTypeEnum UnitType { get; internal set; }

    /// <summary>
    /// Scales a limit to an integer with DecimalPlaces implied digits, truncating toward zero:
    /// 12.345 with 2 places gives 1234.5, then 1234, and -1.25 with 1 place gives -12.
    /// </summary>
    int ConvertLimitToInt(double limit)
    {
      double divider = Math.Pow(10, DecimalPlaces);
      return (int)(limit * divider);
    }

    public enum FormatKind : byte
    {
      @int = 0,
      uns = 1,
      str = 2,
      @const = 3,
      Constant = @const
    }
    public enum UnitTypeEnum
    {
      unknown = 0,
      met = 1,
      us = 2,
      Cfg3Unit = 3
    }


    public void LoadFromXml(XmlNode node)
    {
      // kind is read without a null check, so the element must carry it. A defined name such as
      // "uns" maps to 1, and any other text goes through InputFormat.ToByte.
      var kindStr = node.Attributes["kind"].Value;
      if(Enum.IsDefined(typeof(FormatKind), kindStr))
        Kind = (FormatKind)Enum.Parse(typeof(FormatKind), kindStr);
      else
        Kind = (FormatKind)InputFormat.ToByte(kindStr);

      var dimAttr = node.Attributes["dim"];
      var decAttr = node.Attributes["dec"];
      var lowAttr = node.Attributes["low"];
      var highAttr = node.Attributes["high"];

      // The four limit attributes are all-or-nothing: if any one is missing or fails to parse, all
      // four reset to empty or zero, so a half-read set never survives.
      if(dimAttr == null || decAttr == null || lowAttr == null || highAttr == null)
      {
        Dimension = string.Empty;
        DecimalPlaces = 0;
        LowLimit = 0;
        HighLimit = 0;
      }
      else
      {
        try
        {
          Dimension = dimAttr.Value;
          DecimalPlaces = InputFormat.ToByte(decAttr.Value);
          LowLimit = XmlConvert.ToDouble(lowAttr.Value);
          HighLimit = XmlConvert.ToDouble(highAttr.Value);
        }
        catch
        {
          Dimension = string.Empty;
          DecimalPlaces = 0;
          LowLimit = 0;
          HighLimit = 0;
        }
      }
      Factor = node.Attributes["factor"].AsDecimal(0);
      Offset = node.Attributes["offset"].AsInt32(0);
      var unitTypeAttr = node.Attributes["unittype"];
      if(unitTypeAttr == null) UnitType = UnitTypeEnum.unknown;
      else
      {
        try
        {
          UnitType = (UnitTypeEnum)Enum.Parse(typeof(UnitTypeEnum), unitTypeAttr.Value);
        }
        catch { UnitType = UnitTypeEnum.unknown; }
      }
    }
  }



  public class J1939ValueFormats : List<J1939ValueFormat>
  {
    public J1939ValueFormats(J1939Value parent)
    {
      Value = parent;
    }

    public J1939Value Value { get; private set; }

    public void AddFormat(XmlNode node)
    {
      var x = new J1939ValueFormat(this);
      x.LoadFromXml(node);

      Add(x);
    }


    /// <summary>
    /// Exact matches win over unknown ones regardless of position. For [unknown, us], asking for us
    /// returns the us entry. Asking for met returns null, or the unknown entry when unknownAccepted
    /// is true.
    /// </summary>
    public J1939ValueFormat GetFirstFormat(J1939ValueFormat.UnitTypeEnum unitType, bool unknownAccepted = false)
    {
      foreach(var item in this)
      {
        if(item.UnitType == unitType) return item;
      }

      if(unknownAccepted)
      {
        foreach(var item in this)
        {
          if(item.UnitType == J1939ValueFormat.UnitTypeEnum.unknown) return item;
        }
      }

      return null;
    }

    public void LoadFromXml(XmlNode altFormatsNode)
    {
      // Adds only direct element children named altformat, in document order, which sets
      // GetFirstFormat's precedence. Existing entries are kept.
      for(XmlNode altFormat = altFormatsNode.FirstChild; altFormat != null; altFormat = altFormat.NextSibling)
      {
        if(altFormat.NodeType == XmlNodeType.Element && altFormat.Name == "altformat")
          AddFormat(altFormat);
      }
    }
  }
}
