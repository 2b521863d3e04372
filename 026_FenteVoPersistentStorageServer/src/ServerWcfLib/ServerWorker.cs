/*
 * Starts and stops two WCF hosts held in static fields: one for the main service contract and one
 * for the callback contract. Both use the same base address from PsParametrization and NetTcp
 * bindings with security off. RunServer must run before Close. Close shuts only hosts that reached
 * the Opened state, so calling it before a start or after a failed start does nothing. A failed
 * open is reported by returning false and storing the exception in LastException.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using FenteVo.PersistentStorage.Server.ServerWcfLib;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.ServerWcfLib
{
    /// <summary>
    /// Class responsible for running a server and listening for requests
    /// </summary>
    public static class ServerWorker
    {
        #region fields and properties

        /// <summary>
        /// Set by RunServer and read by Close; null until RunServer runs.
        /// </summary>
        private static ServiceHost _serviceHost;
        private static ServiceHost _serviceHostCallback;

        /// <summary>
        /// Gets a last exception which occured in this class
        /// </summary>
        public static Exception LastException
        {
            get;
            private set;
        }
        #endregion


        /// <summary>
        /// Returns true once both hosts are open. Only CommunicationException is caught; exceptions
        /// from the ServiceHost constructors are thrown outside the try and propagate to the
        /// caller.
        /// </summary>
        public static bool RunServer()
        {
            var baseAddress = new Uri(PsInitialization.PsParametrization.WcfPipeUri);
            _serviceHost = new ServiceHost(typeof(WcfService), baseAddress);
            _serviceHostCallback = new ServiceHost(typeof(WcfServiceCallback), baseAddress);
            try
            {
                // Only the main endpoint raises reader quotas and message size to the configured
                // client limits; the callback binding keeps the NetTcpBinding defaults.
                var serviceBinding = new NetTcpBinding(SecurityMode.None)
                {
                    ReaderQuotas = { MaxArrayLength = PsInitialization.PsParametrization.ClientMaxArrayLength, MaxBytesPerRead = PsInitialization.PsParametrization.ClientMaxBytesPerRead },
                    MaxReceivedMessageSize = PsInitialization.PsParametrization.ClientMaxReceivedMessageSize
                };
                _serviceHost.AddServiceEndpoint(typeof(IWcfService), serviceBinding, PsInitialization.PsParametrization.WcfPipeName);


                var serviceBindingCallback = new NetTcpBinding(SecurityMode.None);

                _serviceHostCallback.AddServiceEndpoint(typeof(IWcfServiceCallback), serviceBindingCallback, PsInitialization.PsParametrization.WcfPipeCallbackName);

                // The same metadata behavior instance is added to both hosts.
                var mds = new ServiceMetadataBehavior();
                SetServiceDebugBehavior(_serviceHost);
                _serviceHost.Description.Behaviors.Add(mds);

                _serviceHostCallback.Description.Behaviors.Add(mds);
                SetServiceDebugBehavior(_serviceHostCallback);
                // The main host opens first, so if the callback host then fails to open, the catch
                // aborts both.
                _serviceHost.Open();
                _serviceHostCallback.Open();

                return true;
            }
            catch (CommunicationException ex)
            {
                LastException = ex;
                // Abort drops the hosts at once rather than waiting for a graceful shutdown.
                _serviceHost.Abort();
                _serviceHostCallback.Abort();
                return false;
            }
        }

        /// <summary>
        /// Makes faults carry exception details, reusing an existing debug behavior instead of
        /// adding a second one.
        /// </summary>
        private static void SetServiceDebugBehavior(ServiceHost host)
        {
            var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (debug == null)
            {
                host.Description.Behaviors.Add(new ServiceDebugBehavior()
                {
                    IncludeExceptionDetailInFaults = true,
                });
            }
            else if (!debug.IncludeExceptionDetailInFaults)
            {
                debug.IncludeExceptionDetailInFaults = true;
            }
        }



        public static void Close()
        {
            Close(_serviceHost);
            Close(_serviceHostCallback);
        }

        private static void Close(ServiceHost host)
        {
            if (host != null && host.State == CommunicationState.Opened)
            {
                // Waits up to two seconds for a graceful close.
                host.Close(new TimeSpan(0, 0, 0, 2));
            }
        }
    }
}
