/*
 * Exposes controller string data as text. It can be set from a string whenever the object itself
 * can be set, and the string is stored unchanged.
 */
using FenteVo.Controller.DataTypes;
using String = FenteVo.Controller.DataTypes.String;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// Provider for the controller string data.
	/// </summary>
	public class StringComObjectData : ComObjectData<string>
	{
		public override bool CanBeSetByString => CanBeSet;

		internal StringComObjectData(DataType source) : base(source)
		{
			Value = source.ToString();
		}

		protected override string ParseValueToSet(string valueToSet) => valueToSet;

		public override string ToString() => Value;
	}
}
