/*
 * Switches the whole configuration between its standard and alternative units when the
 * units-format parameter changes. WatchedParameterChanged reacts to the parameters listed in
 * WatchedParameters, and SetAlternativeDimension rescales every parameter value and every
 * user-curve point from the old dimension to the new one. Unit conversions come from an optional
 * DimensionConvertXml; without it only decimal places are adjusted. The class keeps no state
 * besides the configuration and the conversion table given to its constructors.
 */
using System;
using System.Text;

namespace FenteVo.NanoEdit.Configuration
{
    public class ConfigurationManipulator
    {
        private InteliNanoCfg cfg;
        private DimensionConvertXml dimensionConvert;

        public static bool IsWatchedParameter(CfgParameter parameter)
        {
            return Enum.IsDefined(typeof(WatchedParameters),parameter.Number);
        }

        public void WatchedParameterChanged(CfgParameter parameter)
        {
            switch (parameter.Number)
            {
                case (ushort)WatchedParameters.UnitsFormat:
                    // A value of exactly 1 selects the alternative units; any other value selects
                    // the standard ones.
                    SetAlternativeDimension(parameter.DataAsDecimal == decimal.One);
                    break;
            }
        }

        public enum WatchedParameters : ushort
        {
            //the same constants as in CommunicationObject are using, but defined here, because
            //we don't need all the parameters to be watched
            UnitsFormat = 0x5EBC
        }

        public ConfigurationManipulator(InteliNanoCfg cfg)
        {
            this.cfg = cfg;
        }

        public ConfigurationManipulator(InteliNanoCfg cfg, DimensionConvertXml dimensionConvert)
            : this(cfg)
        {
            this.dimensionConvert = dimensionConvert;
        }

        public void SetAlternativeDimension(bool alternativeDimension)
        {
            SetAlternativeDimensionParameters(alternativeDimension);
            SetAlternativeDimensionCurves(alternativeDimension);
        }

        private void SetAlternativeDimensionParameters(bool alternative)
        {
            foreach (CfgParameter par in Cfg.Parameters)
            {
                // par.Dimension is taken as the dimension now in effect, and the one it replaces
                // is its neighbour in the dimension list: one below when switching to alternative,
                // one above when switching back. With par.Dimension at position 7 and alternative
                // true, the old dimension is at position 6.
                CfgDimension oldDim = Cfg.Dimensions[par.Dimension.Index + (alternative ? -1 : 1)];
                CfgDimension newDim = par.Dimension;

                #region Convert the dim and resolution
                DimensionConvertItem dimConvert = null;
                if (DimensionConvert != null)
                {
                    // The conversion is found by the two dimensions' strings, which must match an
                    // entry's From and To exactly.
                    dimConvert = DimensionConvert.Items.Find(oldDim.ToString(), newDim.ToString());
                }
                if (dimConvert != null)
                {
                    // ResolutionFirst sets the order: when false, the unit conversion runs on the
                    // value at the old decimal places before the rescale, and when true it runs
                    // after it.
                    if (!dimConvert.ResolutionFirst)
                    {
                        par.DataAsDecimal = dimConvert.Convert(par.DataAsDecimal);
                    }
                }
                // Rescaling works on the raw integer through DataAsInt, while unit conversion
                // works on the decimal value through DataAsDecimal.
                if (oldDim.DecimalPlaces != newDim.DecimalPlaces)
                {
                    int val = par.DataAsInt;
                    val = DecimalsConverter.ConvertInt(oldDim.DecimalPlaces, newDim.DecimalPlaces, val);
                    par.DataAsInt = val;
                }
                if (dimConvert != null)
                {
                    if (dimConvert.ResolutionFirst)
                    {
                        par.DataAsDecimal = dimConvert.Convert(par.DataAsDecimal);
                    }
                }

                #endregion
            }
        }

        private void SetAlternativeDimensionCurves(bool alternative)
        {
            foreach (CfgUserCurve curve in Cfg.SubTables.Curves.Items)
            {
                // Dimension is read once before and once after toggling AlternativeDimension,
                // which gives the old and the new dimension.
                CustomDimension oldDim = curve.Dimension;
                curve.AlternativeDimension = alternative;
                CustomDimension newDim = curve.Dimension;
                foreach (CurvePoint point in curve.Points)
                {
                    // Points keep their values when either dimension is null.
                    if (oldDim != null && newDim != null)
                    {
                        DimensionConvertItem unitConvert = null;
                        if (DimensionConvert != null)
                        {
                            unitConvert = DimensionConvert.Items.Find(oldDim.ToString(), newDim.ToString());
                        }
                        int nval = point.Y;
                        if (unitConvert != null)
                        {
                            if (!unitConvert.ResolutionFirst)
                            {
                                // The decimal result is truncated toward zero by the cast to int;
                                // 212.6 becomes 212.
                                nval = (int)unitConvert.Convert(nval);
                            }
                        }
                        if (oldDim.DecimalPlaces != newDim.DecimalPlaces)
                        {
                            nval = DecimalsConverter.ConvertInt(oldDim.DecimalPlaces, newDim.DecimalPlaces, nval);
                        }
                        if (unitConvert != null)
                        {
                            if (unitConvert.ResolutionFirst)
                            {
                                nval = (int)unitConvert.Convert(nval);
                            }
                        }
                        // Y is a 16-bit value, so the result is clamped to -32767..32767; -40000
                        // and -32768 both become -32767, and 40000 becomes 32767.
                        if (nval <= -32768)
                            point.Y = -32767;
                        else if (nval > 32767)
                            point.Y = 32767;
                        else
                            point.Y = (short)nval;
                    }
                }
            }
        }

        public InteliNanoCfg Cfg { get { return cfg; } }

        public DimensionConvertXml DimensionConvert { get { return dimensionConvert; } }

    }
}
