namespace FenteVo.Communication.ConnectionManager.UserAccess
{
	/// <summary>
	/// Access level of user
	/// </summary>
	public enum PasswordLevel
	{
		/// <summary>
		/// User is inoperator operating level.
		/// </summary>
		AnonymousUser = 0,

		/// <summary>
		/// User is inoperator service level.
		/// </summary>
		PasswordLevel1 = 1,

		/// <summary>
		/// User is inmanaged management level.
		/// </summary>
		PasswordLevel2 = 2,

		/// <summary>
		/// User is inadvanced management level.
		/// </summary>
		PasswordLevel3 = 3,
	}
}
