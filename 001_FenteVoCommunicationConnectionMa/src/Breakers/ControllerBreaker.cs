/*
 * Holds one breaker's fixed meaning with its settable position and state, and counts two breakers
 * as equal only when all three match.
 */
using System;

namespace FenteVo.Communication.ConnectionManager.Breakers
{
	/// <summary>
	/// One breaker of the controller: its meaning, position and state.
	/// </summary>
	public class ControllerBreaker : IEquatable<ControllerBreaker>
	{
		public ControllerBreaker(BreakerMeaning meaning)
		{
			Meaning = meaning;
		}

		public BreakerMeaning Meaning { get; }

		public BreakerPosition Position { get; set; }

		public BreakerState State { get; set; }

		public bool Equals(ControllerBreaker other) =>
			other != null && Meaning == other.Meaning && Position == other.Position && State == other.State;

		public override bool Equals(object obj) => Equals(obj as ControllerBreaker);

		/// <summary>
		/// Shifts meaning, position and state into separate bit ranges and combines them. For
		/// example, meaning 2, position 1 and state 3 give 0x20000 ^ 0x100 ^ 3 = 0x20103, so equal
		/// breakers give equal codes.
		/// </summary>
		public override int GetHashCode() => ((int)Meaning << 16) ^ ((int)Position << 8) ^ (int)State;
	}
}
