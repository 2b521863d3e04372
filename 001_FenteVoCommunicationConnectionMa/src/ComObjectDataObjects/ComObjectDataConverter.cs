using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using Decimal = FenteVo.Controller.DataTypes.Decimal;
using String = FenteVo.Controller.DataTypes.String;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// Maps controller data types to typed objects and back: Decimal to double, String to string,
	/// Domain to bytes.
	/// </summary>
	public class ComObjectDataConverter
	{
		/// <summary>
		/// Converts raw data to typed <see cref="ComObjectData{TValue}"/>
		/// </summary>
		/// <param name="rawData">raw data of the communication object read from a device</param>
		/// <param name="description">communication object description used to obtain a device description</param>
		public IComObjectData FromRawData(byte[] rawData, byte[] states, byte[] lowLimitRawData, byte[] highLimitRawData, IComObjectDescription description)
		{
			// Parameters validation
			// ---------------------
			if (rawData == null)
				throw new ArgumentNullException(nameof(rawData));
			if (description == null)
				throw new ArgumentNullException(nameof(description));
			// Longer raw data is accepted, but shorter data is rejected before it reaches the data
			// type reader.
			if (rawData.Length < description.DataLength)
				throw new ArgumentException($"Raw data is shorter ({rawData.Length} bytes) than expected from description ({description.DataLength} bytes).");

			// Reading raw data
			// ----------------
			DataType dataType = description.CreateDataType();

			// Reads raw data to the data type
			dataType.Read(rawData, description is IValueDescription, states);

			// Built descendant
			switch (dataType)
			{
				// Only numbers carry limits. The limit raw data arrays are passed through
				// unchecked and may be null when the description has no limits.
				case Decimal typedDataType:
					return new NumberComObjectData(source: typedDataType,
					                               limitsDescription: description,
					                               lowLimitRawData: lowLimitRawData,
					                               highLimitRawData: highLimitRawData);
				case String typedDataType:
					return new StringComObjectData(typedDataType);
				case Domain typedDataType:
					return new ArrayOfBytesComObjectData(typedDataType);
				default:
					throw GetControllerDataTypeNotSupportedException(dataType);
			}
		}

		/// <summary>
		/// Converts typed value to raw data
		/// </summary>
		/// <param name="value">value as one of following types: string, double, byte[]</param>
		/// <param name="description">communication object description used to obtain a device description</param>
		public byte[] ToRawData(object value, IComObjectDescription description)
		{
			// Parameters validation
			// ---------------------
			if (value == null)
				throw new ArgumentNullException(nameof(value));
			if (description == null)
				throw new ArgumentNullException(nameof(description));

			// Writes value
			// ------------
			DataType dataType = description.CreateDataType();

			// Every supported type must appear both here and in FromRawData. A new DataType
			// subclass falls to default and throws.
			switch (dataType)
			{
				case Decimal controllerDataType:
					if (value is double doubleValue)
						controllerDataType.Load(doubleValue);
					else
						throw GetNotCorrespondingValueDataTypeException(value, typeof(double));
					break;
				case String controllerDataType:
					// Strings are encoded as UTF-8 when written. When read, decoding is left to
					// the String data type.
					if (value is string stringValue)
						controllerDataType.Load(stringValue, Encoding.UTF8);
					else
						throw GetNotCorrespondingValueDataTypeException(value, typeof(string));
					break;
				case Domain controllerDataType:
					// The value must be an IReadOnlyList<byte>, which matches the Value type of
					// ArrayOfBytesComObjectData and lets its values round-trip. A byte[] also
					// qualifies.
					if (value is IReadOnlyList<byte> bytesValue)
						controllerDataType.ReadValue(bytesValue.ToArray());
					else
						throw GetNotCorrespondingValueDataTypeException(value, typeof(IReadOnlyList<byte>));
					break;
				default:
					throw GetControllerDataTypeNotSupportedException(dataType);
			}

			// Returns raw data
			// ----------------
			return dataType.Data;
		}

		static Exception GetControllerDataTypeNotSupportedException(DataType controllerDataType)
		{
			return new NotSupportedException($"Controller data type '{controllerDataType.GetType()}' is not yet supported.");
		}

		internal static Exception GetNotCorrespondingValueDataTypeException(object value, Type expectedDataType)
		{
			return new ArgumentException($"Value data type '{value.GetType()}' doesn't correspond to expected data type '{expectedDataType}'.");
		}
	}
}
