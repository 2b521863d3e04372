using System;

namespace FenteVo.NanoEdit.Configuration
{
    public partial class CommunicationObject
    {
        /// <summary>
        /// Offset of the config label
        /// </summary>
        public const ushort CfgTab = 0x5FFF;

        /// <summary>
        /// Offset of the subtables label
        /// </summary>
        public const ushort CfgSubTables = 0xFFFF;

        /// <summary>
        /// Offset of the label for user curves subtable
        /// </summary>
        public const ushort UserCurves = 0xFFFE;

        /// <summary>
        /// Offset of the label for J1939 Rx Frames subtable
        /// </summary>
        public const ushort J1939RxFrames = 0xFFFD;

        /// <summary>
        /// Offset of the label for J1939 Tx Frames subtable
        /// </summary>
        public const ushort J1939TxFrames = 0xFFFC;

        /// <summary>
        /// Offset of the label for J1939 Rx values
        /// </summary>
        public const ushort J1939RxValues = 0xFFFB;

        /// <summary>
        /// Offset of the label for J1939 Tx values
        /// </summary>
        public const ushort J1939TxValues = 0xFFFA;

        /// <summary>
        /// Offset of the label for Introduction text
        /// </summary>
        public const ushort IntroText = 0xFFF9;

        /// <summary>
        /// Offset of the label for Controller inputs
        /// </summary>
        public const ushort CtrlInputs = 0xFFF8;

        /// <summary>
        /// Offset of the label for Controller outputs
        /// </summary>
        public const ushort CtrlOutputs = 0xFFF7;

        /// <summary>
        /// Offset of the label for Supported Icons
        /// </summary>
        public const ushort SupportedIcons = 0xFFF6;

        /// <summary>
        /// Offset of the label for Taken Icons
        /// </summary>
        public const ushort Icons = 0xFFF5;

        /// <summary>
        /// Offset of the length of compressed configuration
        /// </summary>
        public const ushort CfgLength = 0x5FAC;

        /// <summary>
        /// Offset of the length of maximum possible configuration
        /// </summary>
        public const ushort CfgLengthMax = 0x5FA9;

        /// <summary>
        /// Offset of the dongle data and ID chip data
        /// </summary>
        public const ushort DongleAndIDChip= 0x5F76;

        public const ushort States = 0x5FEB;

        public const ushort SerialNumber = 0x5FE4;

        public const ushort ProgrammBegin=0x5FE2;

        public const ushort History=0x5FFA;

        public const ushort HistoryCount = 0x5FF4;

        /// <summary>
        /// Ptr to String (char*) - A0 SW id 
        /// </summary>
        public const ushort ControllerIdString = 0x5FB5;
        public const ushort ControllerState = 0x5FB0;
        public const ushort RunningHours = 0x200E;
        public const ushort PowerConsumption = 0x200D;
        public const ushort ReactivePowerConsumption = 0x215B;
        public const ushort NumberOfStarts = 0x200F;
        public const ushort APMSerialNumber = 0x5E9B;
        public const ushort UnitsFormat = 0x5EBC;
        public const ushort ConfigurationBegin = 0x5EB9;
        public const ushort ConfigurationEnd = 0x5EB8;
    }
}
