/*
 * Caches, per controller address, the amount of memory a controller reports as available for block
 * writes, reading it over the connection only the first time an address is requested. A reported
 * zero, or a controller that does not know the object, is cached as null, so later calls for that
 * address return null without reading again.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace FenteVo.Communication.Core
{
    using FenteVo.Controller.Common;
    using GlobalShared;
    using Contexts;

    internal class AvailableMemoryForBlockWrite
    {
        private readonly IConnection _connection;
        private readonly Dictionary<byte, ushort?> _valuesOfControllers = new Dictionary<byte, ushort?>();
        
        internal AvailableMemoryForBlockWrite(IConnection connection)
        {
            _connection = connection;
        }
        
        internal ushort? GetValueOfController(byte controllerAddress, IContext context)
        {
            ushort? ReadValueFromController()
            {
                try
                {
                    // The first two bytes of the reply are decoded as an unsigned 16-bit value;
                    // zero maps to null, so a reply of 0 means no block-write memory.
                    var value = BitConverter.ToUInt16(_connection.ReadObject(CommunicationObject.MemoryAvailableForBlockWrite, controllerAddress, context), 0);
                    return value > 0 ? value : (ushort?)null;
                }
                catch (ConnectionException exception) when (exception.ControllerError == FenteVo.GlobalShared.ControllerError.ReadingOfUnknownObject)
                {
                    return null;
                }
            }

            if (!_valuesOfControllers.ContainsKey(controllerAddress))
            {
                _valuesOfControllers.Add(controllerAddress, ReadValueFromController());
            }

            return _valuesOfControllers[controllerAddress];
        }
    }
}
