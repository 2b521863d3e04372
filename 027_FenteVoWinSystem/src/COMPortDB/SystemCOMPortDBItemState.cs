namespace FenteVo.WinSystem.COMPortDB
{
    public enum SystemCOMPortDBItemState
    {
        /// <summary>
        /// Unknown is the default value of the enum.
        /// </summary>
        Unknown,
        InUse,
        NotInUse,
        /// <summary>
        /// The names the service uses for InUse and NotInUse.
        /// </summary>
        Claimed = InUse,
        Free = NotInUse
    }
}
