using System.Collections.Generic;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Collection of <see cref="ControllerCommand"/>.
	/// </summary>
	public class ControllerCommandCollection : List<ControllerCommand>
	{
	}
}
