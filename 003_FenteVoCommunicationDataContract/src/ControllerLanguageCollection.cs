using System.Collections.Generic;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Collection of <see cref="ControllerLanguage"/>.
	/// </summary>
	public class ControllerLanguageCollection : List<ControllerLanguage>
	{
	}
}
