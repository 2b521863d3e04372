using System.Collections.Generic;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
  /// <summary>
  /// Provides data for the single DTO changed event.
  /// </summary>
  /// <seealso cref="System.EventArgs" />
  public class HmiProjectsChangedEventArgs : DtoChangedEventArgs<HmiProjectChangeInfo>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="HmiProjectsChangedEventArgs"/> class for one changed HMI project info.
    /// </summary>
    /// <param name="changedProject">The changed item.</param>
    public HmiProjectsChangedEventArgs(HmiProjectChangeInfo changedProject) : base(changedProject)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="HmiProjectsChangedEventArgs"/> class for more changed HMI project infos.
    /// </summary>
    /// <param name="changedProjects">The changed items.</param>
    public HmiProjectsChangedEventArgs(IList<HmiProjectChangeInfo> changedProjects) : base(changedProjects)
    {
    }
  }
}
