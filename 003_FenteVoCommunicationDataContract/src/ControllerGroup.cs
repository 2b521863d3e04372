using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller group.
	/// </summary>
	[DataContract]
	public class ControllerGroup : ControllerSubGroup
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerGroup"/> class.
		/// </summary>
		public ControllerGroup()
		{
			// Created here because the setter is private, so callers add sub groups to this list
			// rather than replacing it.
			SubGroups = new List<ControllerSubGroup>();
		}

		/// <summary>
		/// Gets the sub groups of the current controller group.
		/// </summary>
		[DataMember]
		public List<ControllerSubGroup> SubGroups { get; private set; }

		/// <summary>
		/// Gets and sets a value which how indicate, if it's possible to change the contents of the current controller group.
		/// </summary>
		[DataMember]
		public bool IsSealed { get; set; }
	}
}
