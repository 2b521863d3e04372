namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Which index of a value or setpoint to take: its data or state index among all objects, or within its category.
    /// </summary>
    public enum CommunicationObjectDataIndexType
    {
        DataIndex,
        DataIndexInCategory,
        StateIndex,
        StateIndexInCategory
    }
}
