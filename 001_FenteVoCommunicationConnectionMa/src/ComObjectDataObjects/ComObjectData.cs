using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.DataTypes;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// Control unit transmits and receives objects that can be simple variables (values, booleans, dates etc.)
	/// or complex structures (IDs of alarms, names of modules etc.).
	/// This class provides generic data for any object including its name and value.
	/// </summary>
	public abstract class ComObjectData<TValue> : IComObjectData
	{
		/// <summary>
		/// Specifies whether <see cref="Value"/> can be set by <see cref="SetValue(string)"/> method.
		/// </summary>
		public abstract bool CanBeSetByString { get; }

		/// <summary>
		/// Parses string representation of the value and returns its typed value.
		/// </summary>
		/// <param name="valueToSet">string representation of the value</param>
		/// <returns>parsed typed value</returns>
		protected abstract TValue ParseValueToSet(string valueToSet);

		/// <summary>
		/// Forces every subclass to supply its own display text.
		/// </summary>
		public abstract override string ToString();

		public object ValueAsObject => Value;

		/// <summary>
		/// Gets current value of the communication object.
		/// </summary>
		public TValue Value { get; protected set; }

		/// <summary>
		/// The three values below are fixed at construction from the source. Only Value can change
		/// later.
		/// </summary>
		public bool IsValueInvalid { get; }

		public IReadOnlyCollection<ValueState> States { get; }

		public bool CanBeSet { get; }

		protected ComObjectData(DataType source)
		{
			IsValueInvalid = source.HasInvalidValue;
			// Null when the source has no states. Otherwise it is a copied array, so later changes
			// to the source do not show up here.
			States = source.States?.ToArray();
			// Measured values (IsValue) are read-only. Only non-value objects such as parameters
			// can be set.
			CanBeSet = !source.IsValue;
		}

		public void SetValue(TValue valueToSet)
		{
			if (!CanBeSet)
				throw new InvalidOperationException("Value cannot be set.");
			// Guards reference-type TValue. For double it is always false.
			if (valueToSet == null)
				throw new ArgumentNullException(nameof(valueToSet));

			Value = valueToSet;
		}

		public void SetValue(object valueToSet)
		{
			if (valueToSet == null)
				throw new ArgumentNullException(nameof(valueToSet));
			// The type must match TValue exactly. For example, an int passed to a double object is
			// rejected, since boxed values are not converted.
			if (!(valueToSet is TValue typedValue))
				throw ComObjectDataConverter.GetNotCorrespondingValueDataTypeException(valueToSet, typeof(TValue));

			SetValue(typedValue);
		}

		public void SetValue(string valueAsStringToSet)
		{
			if (!CanBeSetByString)
				throw new InvalidOperationException("Value cannot be set by string.");
			if (valueAsStringToSet == null)
				throw new ArgumentNullException(nameof(valueAsStringToSet));

			// Goes through the typed setter, so the CanBeSet and null checks still apply after
			// parsing.
			SetValue(ParseValueToSet(valueAsStringToSet));
		}
	}
}
