using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a dimension name.
	/// </summary>
	[DataContract(IsReference = true)]
	public class ControllerName
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerName"/> class.
		/// </summary>
		public ControllerName()
		{
			// Starts empty so callers can add names at once; the private setter keeps callers from
			// swapping the list.
			NamesCollection = new List<string>();
		}

		/// <summary>
		/// Gets the underlying names.
		/// </summary>
		[DataMember]
		public List<string> NamesCollection { get; private set; }

		/// <summary>
		/// Gets or sets the selected name (according to the current application state).
		/// </summary>
		[DataMember]
		public string SelectedName { get; set; }
	}
}
