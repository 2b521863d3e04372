/*
 * Builds the server's process-wide state at startup. It first selects the parametrization for a
 * customization mode, then opens a file-backed persistent storage at the given path. Only when
 * that storage reports Ready does it create the shared PsManager and delete Language and
 * FixedGroup items that have no parents. The storage object doubles as the logging service and as
 * the sink for WriteMessage, so messages sent before initialization are dropped.
 */
using System;
using System.Linq;
using FenteVo.Cooperation.Logging;
using FenteVo.PersistentStorage.Logging;
using LogLevel = FenteVo.PersistentStorage.Logging.LogLevel;
using FenteVo.PersistentStorage.Server.Manager;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorage.Server.Properties;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Logging;
using FenteVo.PersistentStorageModules.Dto.PsParametrization;

namespace FenteVo.PersistentStorage.Server.ServerWcfLib
{
    /// <summary>
    /// Providex access to obj tree and item manager
    /// </summary>
    public static class PsInitialization
    {
        /// <summary>
        /// Set by Initialization(string, CustomizationMode). Until then LoggingService returns null
        /// and WriteMessage does nothing.
        /// </summary>
        private static FilePersistentStorage storage;
        public static PsManager GlobalManager { get; private set; }

        public static ILoggingService LoggingService { get { return storage; } }

        public static bool Initialization(string pathForPS, CustomizationMode mode)
        {
            // The parametrization is switched to the requested mode before the storage is opened,
            // so it is in place even when opening fails and false is returned.
            Initialization(mode);

            storage = new FilePersistentStorage(pathForPS);
            storage.Connect();
            storage.Inicialize();

            if (storage != null && storage.Status == PSConstants.PSStatusType.Ready)
			{

				// GlobalManager must exist before RemoveTemporaryData runs, because the cleanup
				// both queries and deletes through it.
				GlobalManager = new PsManager(storage);
                RemoveTemporaryData(CoreObjectType.Language);
                RemoveTemporaryData(CoreObjectType.FixedGroup);

				return true;
			}




            WriteMessage(null, string.Format(Resources.InitPSError), LogLevel.Error);
			
			return false;
        }

        public static void Initialization(CustomizationMode mode)
        {
            PsParametrization = PsParametrizationFactory.GetInstance().Create(mode);
        }


        /// <summary>
        /// Method which is applicated on the start of server 
        /// and  remove all items with empty set of parents
        /// </summary>
        /// <param name="itemType"></param>
        static void RemoveTemporaryData(CoreObjectType itemType)
        {
            // Results that are not ItemDto are skipped. Each parentless ItemDto is deleted by its
            // Id under the same object type.
            foreach (var item in GlobalManager.Select(itemType, PredicateOnEmptyParents))
            {
                var dItem = item as ItemDto;
                if (dItem != null)
                    GlobalManager.Del(itemType, dItem.Id);
            }
        }

        private static readonly Func<ItemDto, bool> PredicateOnEmptyParents = x => x.Parents == null || x.Parents.Count == 0;
        
        public static void WriteMessage(object sender, string message, LogLevel level = LogLevel.Error)
        {
            if (storage != null)
                storage.LogObjectMessage(sender, message, level);
        }


        /// <summary>
        /// Starts with the parametrization for the default mode at type initialization, so readers
        /// get a value even if Initialization is never called.
        /// </summary>
        public static IPsParametrization PsParametrization { get; private set; } = PsParametrizationFactory.GetInstance().Create(default(CustomizationMode));
    }
}
