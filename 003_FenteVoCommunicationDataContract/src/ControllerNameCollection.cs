using System.Collections.Generic;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Collection of <see cref="ControllerName"/>
	/// </summary>
	public class ControllerNameCollection : List<ControllerName>
	{
	}
}
