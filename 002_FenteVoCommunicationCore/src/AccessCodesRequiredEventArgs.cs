/*
 * Event arguments that let handlers add access codes, keyed by controller address, into a
 * dictionary the raiser supplies, so the raiser sees every addition.
 */
using System;
using System.Collections.Generic;

namespace FenteVo.Communication.Core
{
    public class AccessCodesRequiredEventArgs : EventArgs
    {
        private readonly Dictionary<byte, string> _accessCodes;

        private readonly object _lock = new object();

        public AccessCodesRequiredEventArgs(Dictionary<byte, string> accessCodes)
        {
            _accessCodes = accessCodes;
        }

        /// <summary>
        /// A lock serializes additions from concurrent handlers; Dictionary.Add throws on an
        /// address already present, so each address can be added once.
        /// </summary>
        public void AddAccessCode(byte controllerAddress, string accessCode)
        {
            lock (_lock)
            {
                _accessCodes.Add(controllerAddress, accessCode);
            }
        }
    }
}
