using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
  /// <summary>
  /// Stores a DTO object that has been changed at the PS server and the type of the change information.
  /// </summary>
  /// <typeparam name="T">The DTO object type tha has been changed</typeparam>
  public class ObjectChangeInfo<T> where T : class
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ObjectChangeInfo{T}"/> class.
    /// </summary>
    /// <param name="changedObject">The changed project.</param>
    /// <param name="changeType">Type of the change.</param>
    protected ObjectChangeInfo(T changedObject, WcfConst.CallbackTypes changeType)
    {
      // The object is stored as given; for deletions it is only a stub holding the Id.
      ChangedObject = changedObject;
      ChangeType = changeType;
    }

    /// <summary>
    /// Gets the type of the change.
    /// </summary>
    /// <value>
    /// The type of the change.
    /// </value>
    public WcfConst.CallbackTypes ChangeType { get; }

    /// <summary>
    /// Gets the project.
    /// </summary>
    /// <value>The DTO object that has been changed.</value>
    public T ChangedObject { get; }
  }
}
