using System.Runtime.Serialization;
using FenteVo.Cooperation.IO.USB;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
    /// <summary>
    /// Short hid device description.
    /// </summary>
    [DataContract]
    public class HidDeviceDescription
    {
        /// <summary>
        /// Hid device path.
        /// </summary>
        [DataMember]
        public string DevicePath { get; set; }

        /// <summary>
        /// Manufacturer of the product.
        /// </summary>
        [DataMember]
        public string Manufacturer { get; set; }
        
        /// <summary>
        /// Product identifier.
        /// </summary>
        [DataMember]
        public ushort Pid { get; set; }

        /// <summary>
        /// Product string.
        /// </summary>
        [DataMember]
        public string Product { get; set; }
        
        /// <summary>
        /// Serial number of the device.
        /// </summary>
        [DataMember]
        public string SerialNumber { get; set; }
        
        /// <summary>
        /// Vendor ID.
        /// </summary>
        [DataMember]
        public ushort Vid { get; set; }        

        /// <summary>
        /// Specifies the type of controller connected.
        /// </summary>
        [DataMember]
        public GlobalShared.ControllerType? ControllerType { get; set; }

        /// <summary>
        /// Constructor with mandatory input device.
        /// </summary>
        /// <param name="hidDevice"></param>
        public HidDeviceDescription(HidDevice hidDevice)
        {
            // A null device throws here before any property is set.
            this.DevicePath = hidDevice.Path;
            this.Manufacturer = hidDevice.Manufacturer;
            this.Pid = hidDevice.Pid;
            this.Product = hidDevice.Product;
            this.SerialNumber = hidDevice.SerialNumber;
            this.Vid = hidDevice.Vid;

            // ControllerType is set only for this vendor code, so devices from any other vendor
            // keep it null. Callers must treat null as "not a recognised controller".
            if (this.Vid == 7369)
            {
                // Product codes with no case below, including 280 and 281, fall through and leave
                // ControllerType null.
                switch (this.Pid)
                {
                    case 273:
                        ControllerType = GlobalShared.ControllerType.Gw1;
                        break;
                    case 274:
                        ControllerType = GlobalShared.ControllerType.Gw20;
                        break;
                    case 275:
                        ControllerType = GlobalShared.ControllerType.Em20;
                        break;
                    case 276:
                        ControllerType = GlobalShared.ControllerType.Ac1;
                        break;
                    case 277:
                        ControllerType = GlobalShared.ControllerType.Gn;
                        break;
                    case 278:
                        ControllerType = GlobalShared.ControllerType.S20;
                        break;
                    case 279:
                        ControllerType = GlobalShared.ControllerType.IL;
                        break;
                    case 282:
                        ControllerType = GlobalShared.ControllerType.Ege;
                        break;
                }
            }
        }

        /// <summary>
        /// Overriden equality definition.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns>True or false.</returns>
        public override bool Equals(object obj)
        {
            // An object of any other type becomes null here and compares unequal.
            return this.Equals(obj as HidDeviceDescription);
        }

        /// <summary>
        /// Local equality definition.
        /// </summary>
        /// <param name="other">Other same item.</param>
        /// <returns>True or false.</returns>
        private bool Equals(HidDeviceDescription other)
        {
            // Equality compares only DevicePath, so two descriptions with different serial numbers
            // but the same path are equal. Two descriptions whose paths are both null are also
            // equal.
            return other != null
                   && string.Equals(this.DevicePath, other.DevicePath);
        }

        /// <summary>
        /// Overriden hash code method
        /// </summary>
        /// <returns>Item hash.</returns>
        public override int GetHashCode()
        {
            // A null path hashes to 0, which keeps the hash consistent with Equals treating two
            // null paths as equal.
            if (this.DevicePath == null)
                return 0;
            return this.DevicePath.GetHashCode();
        }
    }
}
