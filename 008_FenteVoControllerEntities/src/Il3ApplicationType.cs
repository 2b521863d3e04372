namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Byte-sized application type; values start at 3, and lower numbers have no named member.
    /// </summary>
    public enum Il3ApplicationType : byte
    {
        MRS11 = 3,
        MRS16 = 4,
        /// <summary>
        /// Jednotka je konfigurována v režimu AMF 20.
        /// </summary>
        AMF20 = 5,
        /// <summary>
        /// Jednotka je konfigurována v režimu AMF 25.
        /// </summary>
        AMF25 = 6,
        IL3AGUhighReleasePrepared,
        IL3AGUlowReleasePreparedNonspecific,
        Il3HighReleasePrepared
    }
}
