namespace FenteVo.Communication.DataContracts
{
    /// <summary>
    /// Access mode of private, protected password
    /// </summary>
    public enum ControllerAccessMode : int
    {
        SinglePasswordLevel = 0,
        PasswordLevels = 1,
        /// <summary>
        /// Takes the value 2, following PasswordLevels.
        /// </summary>
        AccessGroups 
    }
}
