/*
 * Creates the connection objects a LiteEdit session uses: an event client and a PsClient built on
 * it, unless the caller supplies its own. Construction fills process-wide static settings
 * (supported controllers, program code and default controller family name) while they are still
 * unset. It then registers the new instance with the helper singletons and prepares controller
 * families through the PsClient. The Register methods subscribe caller handlers to data and link
 * change events on the event client, and to the PsClient's not-responding event.
 */
using System.Collections.Generic;
using FenteVo.Cooperation;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class LiteEditClient
    {
        private readonly WcfEventClient _eventClient;
        internal readonly PsClient Client;
        /// <summary>
        /// Static, so all instances share it; it is filled by the first constructor that runs.
        /// </summary>
        public static List<byte> SupportedControllers { get; private set; } = new List<byte>();
        public static ProgramCode AppTypeCode { get; private set; } = ProgramCode.NotAllowed;
        public static int AppType => (int)AppTypeCode;
        public static string DefaultControllerFamilyName { get; private set; }

        public LiteEditClient(PsClient client = null,
                              WcfEventClient eventClient = null,
                              List<byte> supportedControllers = null,
                              ProgramCode? programCode = null,
                              string defaultControllerFamilyName = null,
                              bool alsoRegisterToHelpers = true)
        {
            _eventClient = eventClient ?? new WcfEventClient();
            // The default PsClient is built on _eventClient, so the event client has to exist
            // first; a supplied PsClient is used as given.
            Client = client ?? new PsClient(_eventClient);

            // Each static is assigned only while it still holds its initial value, so a second
            // client passing its own controller list is ignored. An empty list leaves Count at 0,
            // which lets the next constructor assign again. The default case stores the LeConsts
            // list object itself.
            if (SupportedControllers.Count == 0) SupportedControllers = supportedControllers ?? LeConsts.LeControllerTypes;

            if (AppTypeCode == ProgramCode.NotAllowed)
                AppTypeCode = programCode ?? LeConsts.LeAppType;

            if (DefaultControllerFamilyName == null)
                DefaultControllerFamilyName = defaultControllerFamilyName ?? LeConsts.DefaultControllerFamilyName;

            // Passing false skips registration; RegisterThisToAll can still be called later.
            if (alsoRegisterToHelpers)
                RegisterThisToAll();

            // Runs on every construction, after registration, using this instance's PsClient.
            ControllerFamilyCreator.GetInstance().PrepareControllerFamilies(Client);
        }

        public void RegisterThisToAll()
        {
            ArchiveHelper.GetInstance().RegisterLiteEditClient(this);
            ConnectionsHelper.GetInstance().RegisterLiteEditClient(this);
            CtrlWinTemplateHelper.GetInstance().RegisterLiteEditClient(this);
            CurveHelper.GetInstance().RegisterLiteEditClient(this);
            DictionaryHelper.GetInstance().RegisterLiteEditClient(this);
            EcuFileHelper.GetInstance().RegisterLiteEditClient(this);
            FirmwareHelper.GetInstance().RegisterLiteEditClient(this);
            ManualHelper.GetInstance().RegisterLiteEditClient(this);
            TranslationHelper.GetInstance().RegisterLiteEditClient(this);
            HelpFilesHelper.GetInstance().RegisterLiteEditClient(this);
            ResourceFilesHelper.GetInstance().RegisterLiteEditClient(this);
            FontHelper.GetInstance().RegisterLiteEditClient(this);
            EcuListHelper.GetInstance().RegisterLiteEditClient(this);
            ImageHelper.GetInstance().RegisterLiteEditClient(this);
            ModuleFirmwareHelper.GetInstance().RegisterLiteEditClient(this);
            FwExtrasHelper.GetInstance().RegisterLiteEditClient(this);
            CloneHelper.GetInstance().RegisterLiteEditClient(this);
            GraphicFontHelper.GetInstance().RegisterLiteEditClient(this);
            TemplateHelper.GetInstance().RegisterLiteEditClient(this);
        }

        public System.Version GetVersion()
        {
            return Client?.GetPsVersion();
        }

        public void RegisterEventDataAdd(WcfEvents.DataAddedEventHandler eventHandler)
        {
            // Handlers accumulate, so registering the same handler twice makes it run twice per
            // event.
            _eventClient.DataAdded += eventHandler;
        }

        public void RegisterEventDataBulkAdd(WcfEvents.DataBulkAddedEventHandler eventHandler)
        {
            _eventClient.DataBulkAdded += eventHandler;
        }

        public void RegisterEventDataUpdate(WcfEvents.DataUpdatedEventHandler eventHandler)
        {
            _eventClient.DataUpdated += eventHandler;
        }

        public void RegisterEventDataDel(WcfEvents.DataDeletedEventHandler eventHandler)
        {
            _eventClient.DataDeleted += eventHandler;
        }

        public void RegisterEventLinkAdd(WcfEvents.LinksAddedEventHandler eventHandler)
        {
            _eventClient.LinksAdded += eventHandler;
        }

        public void RegisterEventLinkDel(WcfEvents.LinksDeletedEventHandler eventHandler)
        {
            _eventClient.LinksDeleted += eventHandler;
        }

        public void RegisterEventLinkMove(WcfEvents.LinkMovedEventHandler eventHandler)
        {
            _eventClient.LinkMoved += eventHandler;
        }

        public void RegisterEventServerNotRespond(WcfEvents.ServerNotResponding eventHandler)
        {
            // This event is raised by the PsClient rather than the event client.
            Client.ServerNotRespondes += eventHandler;
        }
    }
}
