namespace FenteVo.NanoEdit.Programmer.LMDFU
{
    /// <summary>
    /// Identification of an opened device, taken from its basic info and its serial number string.
    /// Init clears it before each open; Load fills it once the device is open.
    /// </summary>
    public class LMDFUDeviceExtendedInfo
    {
        public ushort VID { get; private set; }

        public ushort PID { get; private set; }

        public bool DFUMode { get; private set; }

        public bool SupportsStellarisExtensions { get; private set; }

        public string SerialString { get; private set; }

        public LMDFUDeviceExtendedInfo()
        {
            Init();
        }

        public void Init()
        {
            VID = 0;
            PID = 0;
            DFUMode = false;
            SupportsStellarisExtensions = false;
            SerialString = LMDFUConst.Texts.Unknown;
        }

        public void Load(LMDFUDevice aDevice)
        {
            LMDFUDeviceBasicInfo wInfo = aDevice.BasicInfo;
            VID = wInfo.usVID;
            PID = wInfo.usPID;
            DFUMode = wInfo.bDFUMode != 0;
            // Zero means a native DFU device without the Stellaris extensions.
            SupportsStellarisExtensions = wInfo.bSupportsStellarisExtensions != 0;
            SerialString = aDevice.GetStringFromDevice(wInfo.ucSerialString);
        }
    }
}
