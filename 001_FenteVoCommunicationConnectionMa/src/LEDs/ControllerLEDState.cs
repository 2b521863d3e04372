namespace FenteVo.Communication.ConnectionManager.LEDs
{
	/// <summary>
	/// An enum of all possible controller's LED states
	/// </summary>
	public enum ControllerLEDState
	{
		/// <summary>
		/// The LED is off
		/// </summary>
		Off,

		/// <summary>
		/// The LED is on
		/// </summary>
		On,

		/// <summary>
		/// The LED is blinking
		/// </summary>
		Blink
	}
}
