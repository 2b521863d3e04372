using System.Collections.Generic;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Collection of <see cref="ControllerGroup"/>.
	/// </summary>
	public class ControllerGroupCollection : List<ControllerGroup>
	{
	}
}
