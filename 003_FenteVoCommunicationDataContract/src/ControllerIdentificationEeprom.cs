using FenteVo.Controller.DataTypes;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller's identification EEPROM.
	/// </summary>
	[DataContract]
	public class ControllerIdentificationEeprom
	{
		/// <summary>
		/// The controller name.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Hardware feature flags:<br />
		/// - Bit 0 (LSB): Small screen,<br />
		/// - Bit 1-4: Internal use,<br />
		/// - Bit 5: Istage led green,<br />
		/// - Bit 6: Istage led red,<br />
		/// - Bit 7 (MSB): NC.
		/// </summary>
		[DataMember]
		public byte RawAdditionals { get; set; }

		/// <summary>
		/// Hardware feature flags:<br />
		/// - Bit 0 (LSB) IS-Bus: supported,<br />
		/// - Bit 1: RS-485 level,<br />
		/// - Bit 2: Airgate Master: capable,<br />
		/// - Bit 3: Airgate Slave: installed,<br />
		/// - Bit 4: Ethernet: installed,<br />
		/// - Bit 5: Internet server: installed,<br />
		/// - Bit 6-7 (MSB): CAN: not installed, RS-485, Internet.
		/// </summary>
		[DataMember]
		public byte RawCommunications { get; set; }

		/// <summary>
		/// The hardware version.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion HardwareVersion { get; set; }

		/// <summary>
		/// Hardware feature flags:<br />
		/// - Bit 0 (LSB) Analog inputs: 3 inputs,<br />
		/// - Bit 1: Binary inputs: 8 inputs limited, 16 inputs,<br />
		/// - Bit 2-4: Internal use,<br />
		/// - Bit 5: Charge alternator magnetization: Dedicated terminals,<br />
		/// - Bit 6: PFD magnetization: Dedicated terminals,<br />
		/// - Bit 7 (MSB): BIN16 conn: 6-11,12-17 (on the left).
		/// </summary>
		[DataMember]
		public byte RawInputs { get; set; }

		/// <summary>
		/// Hardware feature flags:<br />
		/// - Bit 0 (LSB) Heating foil output: 10A,<br />
		/// - Bit 1: Heating foil output: 25A,<br />
		/// - Bit 2: FuelSolenoid: output is limited by 3A,<br />
		/// - Bit 3: Past Accesories heater: old working mode,<br />
		/// - Bit 4: V- (BIN18): connection available,<br />
		/// - Bit 5: BIN17: CAS reverse mode has been selected,<br />
		/// - Bit 6: BIN17: CAS forward mode has been selected,<br />
		/// - Bit 7 (MSB): Reserved (internal use).
		/// </summary>
		[DataMember]
		public byte RawOthers { get; set; }

		/// <summary>
		/// Hardware feature flags:<br />
		/// - Bit 0 (LSB) Binary outputs: 21 normal outputs,<br />
		/// - Bit 1: Binary outputs: 32 limited outputs,<br />
		/// - Bit 2: Analog outputs: 1 output,<br />
		/// - Bit 3: FuelSolenoid (Binary outputs): output is alvays 2A,<br />
		/// - Bit 4-7: Internal use.
		/// </summary>
		[DataMember]
		public byte RawOutputs { get; set; }

		/// <summary>
		/// The serial number in the following format: Monitored segments are:<br />
		/// - xxx defines the part number<br />
		/// - bb defines the year, the assembly was produced (last two digits of the year)<br />
		/// - ww defines the week of production<br />
		/// - zzzzzz defines the order of the device being produced in the week <br />
		/// </summary>
		[DataMember]
		public SerialNumber SerialNumber { get; set; }

		/// <summary>
		/// Gets or sets the controller's data version.
		/// </summary>
		[DataMember]
		public byte Version { get; set; }
	}
}
