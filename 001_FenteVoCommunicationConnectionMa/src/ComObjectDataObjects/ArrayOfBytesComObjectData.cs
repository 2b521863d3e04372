/*
 * Wraps a raw byte payload as a communication object value. It cannot be set from a string, and
 * its text form comes from a Domain sized to the byte count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.DataTypes;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// Provider for the array (list) of bytes controller decimal data.
	/// </summary>
	public class ArrayOfBytesComObjectData : ComObjectData<IReadOnlyList<byte>>
	{
		public override bool CanBeSetByString => false;

		internal ArrayOfBytesComObjectData(DataType source) : base(source)
		{
			Value = source.Data;
		}

		protected override IReadOnlyList<byte> ParseValueToSet(string valueToSet) => throw new NotImplementedException($"Method gets never called because {nameof(CanBeSetByString)} is false.");

		public override string ToString()
		{
			// Formatting is handed to a throwaway Domain of the same length, loaded with the
			// bytes, so the text matches the Domain's own rendering.
			var temporaryDomainForFormatting = new Domain(Value.Count);
			temporaryDomainForFormatting.ReadValue(Value.ToArray());
			return temporaryDomainForFormatting.ToString();
		}
	}
}
