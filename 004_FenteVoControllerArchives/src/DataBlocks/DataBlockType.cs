namespace FenteVo.Controller.Archives.DataBlocks
{
    /// <summary>
    /// Represents all supported data blocks types by this library.
    /// </summary>
    public enum DataBlockType
    {
        /// <summary>
        /// The numeric values are written as header identifiers, so reordering these members
        /// changes the file format.
        /// </summary>
        TextNote,
        AlarmList,
        ProgramIdentification,
        UncommonObjectsData,
        ECUAlarmList,
        Logs
    }
}
