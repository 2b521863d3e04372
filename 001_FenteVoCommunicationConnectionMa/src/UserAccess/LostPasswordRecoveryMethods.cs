using System;
using FenteVo.Communication.ConnectionManager.Database;

namespace FenteVo.Communication.ConnectionManager.UserAccess
{
	/// <summary>
	/// Describes password recovery methods to be used.
	/// Used for specification of preferred method with <see cref="DatabaseFacade.SetLostPasswordRecoveryMethod"/>
	/// and resulting implied method returned by <see cref="DatabaseFacade.GetLostPasswordRecoveryMethod"/>
	/// </summary>
	[Flags]
	public enum LostPasswordRecoveryMethods
	{
		/// <summary>
		/// None of methods allowed
		/// </summary>
		None = 0,

		/// <summary>
		/// Used for controllers based on RAM memory
		/// </summary>
		PasswordDecode = 1,

		/// <summary>
		/// Used for controllers with factory reset allowed
		/// </summary>
		PasswordReset = 2
	}
}
