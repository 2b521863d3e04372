namespace FenteVo.Communication.DataContracts
{
    /// <summary>
    /// Define colors of records from history
    /// </summary>
    public enum ControllerHistoryRecordColorMode
    {
        /// <summary>
        /// Negative values sit apart from record levels, which start at zero with Info.
        /// </summary>
        Unknown = -2,
        Undefined = -1,
        Info = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Start = 4,
        Stop = 5
    }
}
