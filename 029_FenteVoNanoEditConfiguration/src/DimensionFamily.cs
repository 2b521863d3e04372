namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Dimension group codes (CustomDimension.Group) of the families whose values have an
    /// alternative unit that is computed rather than looked up: temperature (°C/°F) and pressure
    /// (bar/psi).
    /// </summary>
    public enum DimensionFamily : byte
    {
        Temperature = 1,
        Pressure = 2
    }
}
