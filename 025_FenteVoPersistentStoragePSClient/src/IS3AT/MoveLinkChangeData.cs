using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
  /// <summary>
  /// Contains information about a change of a move link operation.
  /// </summary>
  public class MoveLinkChangeData : StructureChangeData
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MoveLinkChangeData"/> class.
    /// </summary>
    /// <param name="coreObjectType">Type of the core object.</param>
    /// <param name="changedItem">The changed item.</param>
    /// <param name="sourceGroup">The source group.</param>
    /// <param name="destinationGroup">The destination group.</param>
    public MoveLinkChangeData(CoreObjectType coreObjectType, ItemDto changedItem, GroupDto sourceGroup, GroupDto destinationGroup) : base(coreObjectType, changedItem)
    {
      // Either group may be null; the constructor stores them as given.
      this.SourceGroup = sourceGroup;
      this.DestinationGroup = destinationGroup;
    }

    /// <summary>
    /// Gets the source group.
    /// </summary>
    /// <value>The source group.</value>
    public GroupDto SourceGroup { get; private set; }

    /// <summary>
    /// Gets the destination group.
    /// </summary>
    /// <value>The destination group.</value>
    public GroupDto DestinationGroup { get; private set; }
  }
}
