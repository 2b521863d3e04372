using System.Collections.Generic;
using FenteVo.Controller.DataTypes;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// A communication object control for application
	/// . ComObjectData holds the value and states of its communication object.
	/// . ComObjectData is the connection manager representation of a value or a parameter.
	/// </summary>
	public interface IComObjectData
	{
		/// <summary>
		/// Gets the value of the communication object.
		/// Needs additional manipulation to find out data type.
		/// The actual data type is specified in DataTypeDescription class.
		/// </summary>
		object ValueAsObject { get; }

		/// <summary>
		/// Gets a boolean value indicating whether this value is valid.
		/// Invalid value indicates a failure has occurred while reading this value from the controller.
		/// </summary>
		bool IsValueInvalid { get; }

		/// <summary>
		/// Gets a list of current states of the value
		/// </summary>
		IReadOnlyCollection<ValueState> States { get; }

		/// <summary>
		/// Can this comobject data be set to a value?
		/// Sets whether the value of this value or parameter can be set.
		/// The value can me set if the quantity is available for writing and if there is a connection with CAN bus ready.
		/// </summary>
		bool CanBeSet { get; }

		/// <summary>
		/// Can this comobject data be set with string value?
		/// </summary>
		bool CanBeSetByString { get; }

		/// <summary>
		/// Sets active communication object value and writes to controller
		/// </summary>
		/// <param name="valueToSet"></param>
		void SetValue(object valueToSet);

		/// <summary>
		/// Sets active communication object value and writes to controller
		/// </summary>
		/// <param name="valueAsStringToSet"></param>
		void SetValue(string valueAsStringToSet);
	}
}
