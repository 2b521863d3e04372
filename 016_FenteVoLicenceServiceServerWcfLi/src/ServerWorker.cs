/*
 * Opens a WCF host for LicenceWcfService and then starts a LogicDataWorker, keeping both in static
 * fields shared by RunServer and StopServer. StopServer stops the worker, closes the host and does
 * nothing unless a host was created. Errors are logged, not thrown.
 */
using FenteVo.LicenceService.LogicLayer;
using FenteVo.PersistentStorageModules.Dto;
using log4net;
using System;
using System.ServiceModel;

namespace FenteVo.LicenceService.ServerWcfLib
{
    /// <summary>
    /// Class that runs and stops licence service server
    /// </summary>
    public static class ServerWorker
    {
        /// <summary>
        /// ILog
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(ServerWorker));

        #region PRIVATE ATTRIBUTES

        /// <summary>
        /// Service host
        /// </summary>
        private static ServiceHost _serviceHost;

        /// <summary>
        /// Logic data worker
        /// </summary>
        private static LogicDataWorker _logicDataWorker;

        #endregion


        /// <summary>
        /// Runs licence service server
        /// </summary>
        /// <returns>true/false</returns>
        public static bool RunServer(CustomizationMode psMode)
        {
            _serviceHost = null;

            try
            {
                // Hosting an existing instance works only because LicenceWcfService is marked
                // InstanceContextMode.Single.
                _serviceHost = new ServiceHost(new LicenceWcfService());

                _serviceHost.Open();

                _logicDataWorker = new LogicDataWorker();

                // The host is already open here, so the result comes from Start alone.
                return _logicDataWorker.Start(psMode);
            }
            catch (Exception exception)
            {
                Log.ErrorFormat(Properties.Resources.RunServerError, exception);
            }
            // Reached only after an exception; Abort tears down a host that may be faulted or only
            // partly opened.
            _serviceHost?.Abort();
            return false;

        }
        /// <summary>
        /// Stops licence service server
        /// </summary>
        public static void StopServer()
        {
            if (_serviceHost != null)
            {
                try
                {
                    _logicDataWorker.Stop();

                    _serviceHost.Close();
                }
                catch (Exception exception)
                {
                    Log.ErrorFormat(Properties.Resources.StopServerError, exception);
                }
                finally
                {
                    // Cleared in finally so both fields are reset even when stopping fails.
                    _logicDataWorker = null;
                    _serviceHost = null;
                }
            }

        }
    }
}
