using FenteVo.NanoEdit.Configuration;
using System;
using System.Drawing;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Table of icons available in the controller, looked up by code. The codes correspond to the
    /// Icons enum values.
    /// </summary>
    public class CfgSupportedIcons : CfgSubTableWithItems<CfgSupportedIcon>
    {
        /// <summary>
        /// List of supported icons from Intelinano configuration.
        /// </summary>
        public enum Icons : ushort
        {
            /// <summary>
            /// Empty icon.
            /// </summary>
            NONE = 0,
            /// <summary>
            /// Bell icon in icon telemetry.
            /// </summary>
            ALARM = 1,
            /// <summary>
            /// Engine icon.
            /// </summary>
            ENGINE = 2,
            /// <summary>
            /// Generator icon.
            /// </summary>
            GEN = 3,
            /// <summary>
            /// Values are the icon codes stored in the configuration. Renumbering would break
            /// lookups through Icon().
            /// </summary>
            MAINS = 4,
            LOAD = 5,
            GCB = 6,
            MCB = 7,
            OIL = 8,
            TEMP = 9,
            FUEL = 10,
            BAT = 11,
            GEN_BIG = 12,
            MAINS_BIG = 13,
            MAINS_RET = 14,
            MAINS_FAIL = 15,
            START_MAN = 16,
            START_REM = 17,
            START_AMF = 18,
            STOP_MAN = 19,
            STOP_REM = 20,
            STOP_AMF = 21,
            START_FAIL = 22,
            STOP_FAIL = 23,
            SERVICE_TIME = 24,
            SLOW = 25,
            WDT = 26,
            AUTO_ON = 27,
            AUTO_OFF = 28,
            POWER_ON = 29,
            GEN_U_O = 30,
            GEN_U_U = 31,
            GEN_F_O = 32,
            GEN_F_U = 33,
            ISLAND = 34,
            GEN_ROT = 35,
            MAINS_ROT = 36,
            OIL_SD = 37,
            TEMP_SD = 38,
            FUEL_WRN = 39,
            BAT_WRN = 40,
            BAT_FLAT = 41,
            FAST = 42,
            SD_1 = 43,
            SD_2 = 44,
            SD_3 = 45,
            WRN_1 = 46,
            WRN_2 = 47,
            WRN_3 = 48,
            /// <summary>
            /// GCB icon with a warning exclamation mark.
            /// </summary>
            GCB_FAIL = 49,
            MCB_FAIL = 50,
            /// <summary>
            /// Fire icon.
            /// </summary>
            EMERG_STOP = 51,
            CURVE_1 = 52,
            CURVE_2 = 53,
            CURVE_3 = 54,
            CURVE_4 = 55,
            CURVE_5 = 56,
            CURVE_USER = 57,
            GRP_OUT = 58,
            GRP_IN = 59,
            GRP_BASIC = 60,
            GRP_ENGINE = 61,
            GRP_GEN = 62,
            GRP_AMF = 63,
            GRP_ABOUT = 64,
            OUT_NORM = 65,
            OUT_NEG = 66,
            IN_NC = 67,
            IN_NO = 68,
            IN_SMALL = 69,
            OUT_SMALL = 70,
            CURVE_NONE = 71,
            CONFIRM_YES = 72,
            CONFIRM_NO = 73,
            USB_SCREEN = 74,
            ARROW_NONE = 75,
            ARROW_UP = 76,
            ARROW_DOWN = 77,
            ALARM_2 = 78,
            HIST_ALARM_ACT = 79,
            HIST_ALARM_CONF = 80,
            HOUSE = 81,
            /// <summary>
            /// Alarm none.
            /// </summary>
            ALARM_NONE = 82,
            GCB_CLOSE = 83,
            MCB_CLOSE = 84,
            /// <summary>
            /// Group ECU icon.
            /// </summary>
            GRP_ECU = 85,
            /// <summary>
            /// Names of the back-panel pictograms under which the views ask for these icons.
            /// </summary>
            CurveNone = CURVE_NONE,
            CurveUser = CURVE_USER,
            InputN = IN_NC,
            InputP = IN_NO,
            OutputN = OUT_NEG,
            OutputP = OUT_NORM,
        } ;

        /// <summary>
        /// Event arguments with icon code.
        /// </summary>
        public class GetLocalIconEventArgs : EventArgs
        {
            /// <summary>
            /// Default constructor.
            /// </summary>
            /// <param name="iconCode">Icon Code.</param>
            /// <param name="inverted">True for white background with black icon, false for black background with white icon.</param>
            public GetLocalIconEventArgs(ushort iconCode, bool inverted = false)
            {
                IconCode = iconCode;
                Inverted = inverted;
            }

            /// <summary>
            /// Icon code.
            /// </summary>
            public ushort IconCode { get; private set; }
            /// <summary>
            /// Icon inverted (black backgground, white image).
            /// </summary>
            public bool Inverted { get; private set; }
            /// <summary>
            /// Image data.
            /// </summary>
            public Image Icon { get; set; }
        }

        /// <summary>
        /// Delegate for requsting local icons.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Event arguments.</param>
        public delegate void GetLocalIconEventHandler(object sender, GetLocalIconEventArgs e);

        /// <summary>
        /// Event that will be fired when request local icon.
        /// </summary>
        public event GetLocalIconEventHandler GetLocalIcon;

	    /// <summary>
	    /// Default constructor.
	    /// </summary>
	    /// <param name="parent">Parent list.</param>
        public CfgSupportedIcons(CfgSubTables parent) : base(parent)
        {
        }

        /// <summary>
        /// Tab code of this subtable.
        /// </summary>
        /// <returns>Tab code.</returns>
        protected override TableCode GetTabCode()
        {
            // Code under which this handler is matched to the header read from the file.
            return TableCode.SupportedIcons;
        }

        /// <summary>
        /// Creates new subtable item.
        /// </summary>
        /// <returns>New item.</returns>
        protected override ICfgSubTableItem NewSubTableItem()
        {
            // Every item read into this table is a CfgSupportedIcon bound to this table.
            return new CfgSupportedIcon(this);
        }

        /// <summary>
        /// Request for bitmap data with provided icon code.
        /// </summary>
        /// <param name="iconCode">Icon code.</param>
        /// <param name="inverted">True for white background with black image, false for
        /// black background with white image.</param>
        /// <returns>Bitmap with iconcode.</returns>
        public Image LocalIcon(ushort iconCode, bool inverted = false)
        {
            // Without a subscriber it returns null, so the caller renders from pixel data instead.
            if (GetLocalIcon != null)
            {
                GetLocalIconEventArgs e = new GetLocalIconEventArgs(iconCode, inverted);
                // All handlers share the same args object, so with several subscribers the last
                // one to set Icon wins. Leaving Icon null keeps the rendered fallback.
                GetLocalIcon(this, e);
                return e.Icon;
            }
            return null;
        }

	    /// <summary>
        /// Returns bitmap of basic controller icon.
	    /// </summary>
	    /// <param name="icon">Icon.</param>
	    /// <returns></returns>
        public CfgSupportedIcon Icon(Icons icon)
        {
            // Returns null when the configuration does not contain this icon.
            return FindIcon((ushort)icon);
        }

	    /// <summary>
	    /// Returns Icon.
	    /// </summary>
        /// <param name="iconCode">Icon Code.</param>
	    /// <returns>Icon.</returns>
        public CfgSupportedIcon FindIcon(ushort iconCode)
        {
            // Linear search that returns the first match when codes repeat, and null when none
            // matches.
            foreach (CfgSupportedIcon icon in Items)
            {
                if (icon.Code == iconCode)
                {
                    return icon;
                }
            }
            return null;
        }

    }
}
