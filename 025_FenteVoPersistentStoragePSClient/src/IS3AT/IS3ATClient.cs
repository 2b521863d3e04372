using FenteVo.Cooperation.Logging;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
  /// <summary>
  ///   Provides the persistent storage client and its events and registers them to the helpers.
  /// </summary>
  public class IS3ATClient
  {
    #region Variables

    private readonly PsClient _psClient;
    private readonly WcfEventClient _psEventClient;

    #endregion Variables

    #region Constructors

    /// <summary>
    ///   Initializes a new instance of the <see cref="IS3ATClient" /> class.
    /// </summary>
    /// <param name="client">
    ///   The client.
    /// </param>
    /// <param name="eventClient">
    ///   The event client.
    /// </param>
    /// <param name="alsoRegisterToHelpers">
    ///   if set to <c>true</c> [also register to helpers].
    ///   <para>
    ///     By default it's value is <c>true</c>.
    ///   </para>
    /// </param>
    public IS3ATClient(PsClient client = null, WcfEventClient eventClient = null, bool alsoRegisterToHelpers = true)
    {
      // Without an event client a new one is created, and a newly created PsClient is wired to it
      // so both share the same event source.
      _psEventClient = eventClient ?? new WcfEventClient();
      // A PsClient passed in is used as is, even if it was built around a different event client
      // than the one kept here.
      _psClient = client ?? new PsClient(_psEventClient, default(CustomizationMode));
      if (alsoRegisterToHelpers)
      {
        // Registration runs last so both fields are assigned before the helpers receive them.
        RegisterThisToAll();
      }
    }

    #endregion Constructors

    #region Set methods

    /// <summary>
    ///   RegisterEventDataAdd
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventDataAdd(WcfEvents.DataAddedEventHandler eventHandler)
    {
      _psEventClient.DataAdded += eventHandler;
    }

    /// <summary>
    ///   Registers the event data bulk add.
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventDataBulkAdd(WcfEvents.DataBulkAddedEventHandler eventHandler)
    {
      _psEventClient.DataBulkAdded += eventHandler;
    }

    /// <summary>
    ///   RegisterEventDataDel
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventDataDel(WcfEvents.DataDeletedEventHandler eventHandler)
    {
      _psEventClient.DataDeleted += eventHandler;
    }

    /// <summary>
    ///   RegisterEventDataUpdate
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventDataUpdate(WcfEvents.DataUpdatedEventHandler eventHandler)
    {
      _psEventClient.DataUpdated += eventHandler;
    }

    /// <summary>
    ///   RegisterEventLinkAdd
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventLinkAdd(WcfEvents.LinksAddedEventHandler eventHandler)
    {
      _psEventClient.LinksAdded += eventHandler;
    }

    /// <summary>
    ///   RegisterEventLinkDel
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventLinkDel(WcfEvents.LinksDeletedEventHandler eventHandler)
    {
      _psEventClient.LinksDeleted += eventHandler;
    }

    /// <summary>
    ///   RegisterEventLinkMove
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventLinkMove(WcfEvents.LinkMovedEventHandler eventHandler)
    {
      _psEventClient.LinkMoved += eventHandler;
    }

    /// <summary>
    ///   Registers the event server not respond.
    /// </summary>
    /// <param name="eventHandler">The event handler.</param>
    public void RegisterEventServerNotRespond(WcfEvents.ServerNotResponding eventHandler)
    {
      // This event comes from the PS client, not the event client, unlike the other registrations
      // here.
      _psClient.ServerNotRespondes += eventHandler;
    }

    #endregion Set methods

    #region Help methods

    /// <summary>
    /// Every helper is a process-wide singleton, so constructing another client with registration
    /// on re-points all of them to the newest client.
    /// </summary>
    private void RegisterThisToAll()
    {
      // Each call attaches event handlers again; creating several clients leaves handlers from
      // earlier event clients attached.
      ConnectionHelper.GetInstance().RegisterPsClient(_psClient, _psEventClient);
      StructureHelper.GetInstance().RegisterPsClient(_psClient, _psEventClient);
      HmiProjectHelper.GetInstance().RegisterPsClient(_psClient, _psEventClient);
      TemplateSetHelper.GetInstance().RegisterPsClient(_psClient, _psEventClient);
      SimpleClassificationHelper.GetInstance().RegisterPsClient(_psClient, _psEventClient);
      TranslationHelper.GetInstance().RegisterPsClient(_psClient, _psEventClient);
    }

    #endregion Help methods
  }
}
