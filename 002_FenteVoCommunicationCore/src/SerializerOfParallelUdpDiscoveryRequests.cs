using System.Collections.Generic;

namespace FenteVo.Communication.Core
{
    /// <summary>
    /// Lets concurrent callers share one discovery run: the caller that gets the lock performs the
    /// broadcast, the others block until it finishes and receive the same list.
    /// </summary>
    public static class SerializerOfParallelUdpDiscoveryRequests
    {
        /// <summary>
        /// The object lock
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// The last result
        /// </summary>
        private static List<DiscoveryDevice> _lastResult;

        /// <summary>
        /// Sends the discovery request.
        /// </summary>
        public static List<DiscoveryDevice> DiscoveryEthernetDevices(int discoveryTimeout)
        {
            try
            {
                // if to lock
                if (System.Threading.Monitor.TryEnter(Lock))
                {
                    _lastResult = UdpDiscoveryManager.DiscoveryEthernetDevices(discoveryTimeout);
                }
                else
                {
                    // if we can not lock - wait and afterwards return the last result
                    System.Threading.Monitor.Enter(Lock);
                }

                // A waiting caller gets the list object from the previous run, which is shared
                // with other callers rather than copied, and is null if no run has ever completed.
                return _lastResult;
            }
            finally
            {
                // Both branches end up holding the lock, so releasing it here is always balanced.
                System.Threading.Monitor.Exit(Lock);
            }
        }
    }
}
