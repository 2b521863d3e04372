namespace FenteVo.Communication.ConnectionManager.Database
{
	/// <summary>
	/// Real module inside the controller
	/// </summary>
	public class Module
	{
		/// <summary>
		/// Module type
		/// </summary>
		public byte Type { get; set; }

		/// <summary>
		/// Name of module type
		/// </summary>
		public string Name { get; set; }
	}
}
