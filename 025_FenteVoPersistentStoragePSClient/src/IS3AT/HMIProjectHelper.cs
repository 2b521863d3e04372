using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using WcfConst = FenteVo.PersistentStorageModules.Dto.WcfConst;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
  /// <summary>
  ///   HMI projects helper class
  /// </summary>
  /// <remarks>
  ///   This class is a singleton version
  /// </remarks>
  public class HmiProjectHelper : BaseHelperClass
  {
    #region Constructors

    public HmiProjectHelper()
    {
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    ///   Gets the type of the data.
    /// </summary>
    /// <value>
    ///   The type of the data.
    /// </value>
    protected override CoreObjectType DataType => CoreObjectType.HmiProject;

    #endregion Properties

    #region Events

    /// <summary>
    ///   Occurs when HMI project is added, changed or deleted.
    /// </summary>
    public event HmiProjectsChangedEventHandler HmiProjectsChanged;

    #endregion Events

    #region EventClient-handling Methods

    private void EventClient_DataAdded(CoreObjectType type, Guid itemId)
    {
      CallSingleEvent(type, itemId, WcfConst.CallbackTypes.DataAdded);
    }

    private void EventClient_DataDeleted(CoreObjectType type, Guid itemId)
    {
      CallSingleEvent(type, itemId, WcfConst.CallbackTypes.DataDeleted);
    }

    private void EventClient_DataUpdated(CoreObjectType type, Guid itemId)
    {
      CallSingleEvent(type, itemId, WcfConst.CallbackTypes.DataUpdated);
    }

    private void EventClient_DataBulkAdded(SerializableDictionary<CoreObjectType, List<Guid>> items)
    {
      CallBulkEvent(items, WcfConst.CallbackTypes.DataAdded);
    }

    #endregion EventClient-handling Methods

    #region Event-broadcasting Methods

    private void CallSingleEvent(CoreObjectType type, Guid itemId, WcfConst.CallbackTypes changeType)
    {
      // Changes of any other object type are ignored, and nothing is fetched from the server when
      // no handler is attached.
      if (type != CoreObjectType.HmiProject || HmiProjectsChanged == null)
      {
        return;
      }

      var args = PrepareHmiProjectChangeInfoObject(itemId, changeType);

      HmiProjectsChanged(this, new HmiProjectsChangedEventArgs(args));
    }

    private void CallBulkEvent(SerializableDictionary<CoreObjectType, List<Guid>> items, WcfConst.CallbackTypes changeType)
    {
      // are there some HMI project changed at all?
      if (!items.ContainsKey(CoreObjectType.HmiProject) || HmiProjectsChanged == null)
      {
        return;
      }

      IEnumerable<HmiProjectChangeInfo> args;
      // The projection is lazy; ToList below runs it once, so each project is fetched from the
      // server exactly once before handlers see the list.
      args = items[CoreObjectType.HmiProject].Select(item => PrepareHmiProjectChangeInfoObject(item, changeType));
      // Handlers receive one args object holding every project from the batch rather than one
      // event per project.
      HmiProjectsChanged(this, new HmiProjectsChangedEventArgs(args.ToList()));
    }

    #endregion Event-broadcasting Methods

    #region private methods

    private HmiProjectChangeInfo PrepareHmiProjectChangeInfoObject(Guid itemId, WcfConst.CallbackTypes changeType)
    {
      HmiProjectDto changedHmi;
      // Get the new HMI project object
      // When the HMI project was deleted, the new DTO-object cannot be get from the server, because the HMI has been removed from database
      changedHmi = (changeType != WcfConst.CallbackTypes.DataDeleted) ? GetHmiProjectById(itemId) : new HmiProjectDto(itemId);

      return new HmiProjectChangeInfo(changedHmi, changeType);
    }

    #endregion private methods

    #region Get methods

    /// <summary>
    ///   Gets the instance.
    /// </summary>
    /// <returns>Instance of HmiProjectHelper singleton</returns>
    public static HmiProjectHelper GetInstance()
    {
      return Instance;
    }

    /// <summary>
    ///   Returns the auto run HMI project.
    /// </summary>
    /// <param name="type">
    ///   Selected type ((<see cref="CoreObjectType.PlantType" /> or
    ///   <see cref="CoreObjectType.Site" />)
    /// </param>
    /// <param name="item">
    ///   Selected item (type: <see cref="CoreObjectType.PlantType" /> or
    ///   <see cref="CoreObjectType.Site" />)
    /// </param>
    /// <returns>
    ///   HMI project or null
    ///   <para>
    ///     Returns null if the select item does not exists or some exception is thrown within.
    ///   </para>
    /// </returns>
    /// <remarks>
    ///   If there is no HMI project, the empty project will be created and this project will be returned.
    /// </remarks>
    public HmiProjectDto GetAutoRunHmiProject(CoreObjectType type, ItemDto item)
    {
      // Only sites and plant types can own projects; any other parent type or a null item returns
      // null without calling the server.
      if (!(type == CoreObjectType.PlantType || type == CoreObjectType.Site) || item == null)
      {
        return null;
      }

      bool parentExists;
      // Exists returning false means the query itself failed, which is treated the same as a
      // missing parent.
      if (PSClient.Exists(type, item.Id, out parentExists))
      {
        if (parentExists)
        {
          // A project matches when it is flagged auto-run and lists this item among its parents of
          // the given type.
          Func<HmiProjectDto, bool> selectHmiProjectExpression = (p) =>
                                                                  p.IsAutoRun &&
                                                                  p.Parents.ContainsKey(type) &&
                                                                  p.Parents[type].Contains(item.Id);

          HmiProjectDto autoRunHmi;
          autoRunHmi = GetOneItem(selectHmiProjectExpression, PSClient);

          // When none exists, an empty auto-run project is created with no data and linked to this
          // item, then looked up again. If the save fails, null is returned instead of recursing.
          if (autoRunHmi == null && SaveHmiProject(
                                                 new HmiProjectDto(Guid.NewGuid())
                                                 {
                                                   Automatic = true,
                                                   IsAutoRun = true
                                                 },
                                                 new byte[] { }, type, item))
          {
            // The recursion ends because the second lookup finds the project just saved; if the
            // server does not return it, this would create and recurse again.
            return GetAutoRunHmiProject(type, item);
          }

          return autoRunHmi;
        }
      }

      return null;
    }

    /// <summary>
    ///   Gets the HMI project by specified identifier.
    /// </summary>
    /// <param name="itemId">
    ///   The identifier.
    /// </param>
    /// <returns>
    ///   HMI project instance or null if it was not found
    /// </returns>
    public HmiProjectDto GetHmiProjectById(Guid itemId)
    {
      return PSClient.GetSingle(CoreObjectType.HmiProject, itemId) as HmiProjectDto;
    }

    /// <summary>
    ///   Gets the data of the specified HMI project.
    /// </summary>
    /// <param name="hmiProject">The HMI project.</param>
    /// <returns>The HMI project data or null if they cannot be read.</returns>
    public byte[] GetHmiProjectData(HmiProjectDto hmiProject)
    {
      byte[] data;
      // Returns null both for a null project and when the server read fails.
      if (hmiProject != null && PSClient.GetFieldDataByGuid(CoreObjectType.HmiProject, out data, hmiProject.Id))
      {
        return data;
      }

      return null;
    }

    /// <summary>
    ///   Gets the list of HMI projects owned by selected parent (site or plant type) item.
    /// </summary>
    /// <param name="type">
    ///   Selected type ((<see cref="CoreObjectType.PlantType" /> or
    ///   <see cref="CoreObjectType.Site" />)
    /// </param>
    /// <param name="item">
    ///   Selected item (type: <see cref="CoreObjectType.PlantType" /> or
    ///   <see cref="CoreObjectType.Site" />)
    /// </param>
    /// <returns>
    ///   List of HMI projects or null
    ///   <para>
    ///     Returns null if the select item does not exists or some exception is thrown within.
    ///   </para>
    /// </returns>
    public List<HmiProjectDto> GetHmiProjects(CoreObjectType type, ItemDto item)
    {
      if (!(type == CoreObjectType.PlantType || type == CoreObjectType.Site) || item == null)
      {
        return null;
      }

      bool parentExists;
      if (PSClient.Exists(type, item.Id, out parentExists))
      {
        if (parentExists)
        {
          Func<HmiProjectDto, bool> selectHmiProjectExpression =
            p => p.Parents.ContainsKey(type) && p.Parents[type].Contains(item.Id);

          return GetItems(selectHmiProjectExpression, PSClient);
        }
      }

      return null;
    }

    #endregion Get methods

    #region Register methods

    /// <summary>
    ///   Registers the PS client.
    /// </summary>
    /// <param name="client">PS client to be registered</param>
    /// <param name="eventClient">The eventclient.</param>
    /// <exception cref="System.ArgumentNullException">ps cannot be null</exception>
    public override void RegisterPsClient(PsClient client, WcfEventClient eventClient = null)
    {
      // The base registration runs first so PSClient is set before any event handler can fire and
      // call back into it.
      base.RegisterPsClient(client, eventClient);
      // Without an event client this helper still works for queries but never raises
      // HmiProjectsChanged.
      if (eventClient != null)
      {
        eventClient.DataAdded += EventClient_DataAdded;
        eventClient.DataBulkAdded += EventClient_DataBulkAdded;
        eventClient.DataDeleted += EventClient_DataDeleted;
        eventClient.DataUpdated += EventClient_DataUpdated;
      }
    }

    #endregion Register methods

    #region Set methods

    /// <summary>
    ///   Deletes the specified HMI project at the server.
    /// </summary>
    /// <param name="hmiProject">
    ///   The HMI project.
    /// </param>
    /// <returns>
    ///   Returns a value indicating whether operation was successful.
    /// </returns>
    /// <remarks>
    /// The auto run HMI project cannot be deleted.
    /// </remarks>
    public bool RemoveHmiProject(HmiProjectDto hmiProject)
    {
      // Was the HMI project passed?
      if (hmiProject != null)
      {
        // The flags are read from the server copy, not the passed object, so a caller cannot
        // bypass the protection by clearing them locally.
        var parenOfHmiProject = PSClient.GetSingle(CoreObjectType.HmiProject, hmiProject.Id) as HmiProjectDto;
        // Is the HMI project not the auto run project?
        if (parenOfHmiProject != null && !parenOfHmiProject.Automatic && !parenOfHmiProject.IsAutoRun)
        {
          return PSClient.Del(CoreObjectType.HmiProject, hmiProject.Id);
        }
      }
      return false;
    }

    /// <summary>
    ///   Saves the HMI project data or add the new HMI project data to the server.
    /// </summary>
    /// <param name="hmiProject">
    ///   The HMI project.
    /// </param>
    /// <param name="hmiProjectData">
    ///   The HMI project data.
    /// </param>
    /// <param name="parentType">
    ///   Type of the parent.
    ///   <para>
    ///     The default value is <see cref="CoreObjectType.Site" />
    ///   </para>
    /// </param>
    /// <param name="parentItem">
    ///   This parameter should be passed only if a new HMI project is being created.
    /// </param>
    /// <returns>
    ///   Returns a value indicating whether operation was successful.
    /// </returns>
    public bool SaveHmiProject(HmiProjectDto hmiProject, byte[] hmiProjectData, CoreObjectType parentType = CoreObjectType.Site, ItemDto parentItem = null)
    {
      // Does the HMI project have a valid parent type?
      if (!(parentType == CoreObjectType.Site || parentType == CoreObjectType.PlantType))
      {
        return false;
      }

      // Does HMI project exists?
      bool hmiProjectExists;
      // A null hmiProject throws here, since only the parent type is checked before this line.
      if (PSClient.Exists(CoreObjectType.HmiProject, hmiProject.Id, out hmiProjectExists))
      {
        // An existing project is updated only when no parent is given; passing a parent for an
        // existing project falls through to Add.
        if (hmiProjectExists && parentItem == null)
        {
          //Update the current HMI project
          return PSClient.Update(CoreObjectType.HmiProject, hmiProject, hmiProjectData, true);
        }
      }

      // Does parent item exits?
      bool parentExists;
      // Creating a project needs an existing parent; a missing or unreachable parent returns
      // false.
      if (parentItem != null && PSClient.Exists(parentType, parentItem.Id, out parentExists))
      {
        if (parentExists)
        {
          // Set the parent item as the only parent
          var parents = new SerializableDictionary<CoreObjectType, List<Guid>>()
          {
            {
              parentType, new List<Guid>()
              {
                parentItem.Id
              }
            }
          };

          //...or save the new HMI project
          return PSClient.Add(CoreObjectType.HmiProject, hmiProject, parents, hmiProjectData);
        }
      }

      return false;
    }

    #endregion Set methods

    #region Static Access

    /// <summary>
    /// Created eagerly with the type, so GetInstance never returns null.
    /// </summary>
    private static readonly HmiProjectHelper Instance = new HmiProjectHelper();

    #endregion Static Access
  }
}
