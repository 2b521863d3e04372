namespace FenteVo.Utils
{
    /// <summary>
    /// An item that a CustomNamedGroupList puts into the group named by GroupName.
    /// </summary>
    public interface ICustomNamedGroupItem
    {
        string GroupName { get; }
    }
}
