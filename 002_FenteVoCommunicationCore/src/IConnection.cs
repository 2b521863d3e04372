using System;
using FenteVo.Controller.Common;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Programming;

namespace FenteVo.Communication.Core
{
    /// <summary>
    /// The interface for a handling connection with controller.
    /// </summary>
    public interface IConnection
    {
        #region Properties

        /// <summary>
        /// Read-only through this interface.
        /// </summary>
        bool IsArchive { get; }

        #endregion
        #region Methods

        /// <summary>
        /// Closes the connection with controller.
        /// </summary>
        void Close();

        /// <summary>
        /// Executes the specific command on the controller.
        /// </summary>
        /// <param name="controllerAddress">Address of controller or null if it should be detected.</param>
        /// <param name="commandNumber">Number of command to be executed.</param>
        /// <param name="argument">Argument of command.</param>
        /// <param name="password">Password if required for the command.</param>
        void ExecuteCommand(byte? controllerAddress, CommandNumber commandNumber, uint argument, IContext context, ushort? password = null);

        /// <summary>
        /// Open a connection with controller.
        /// </summary>
        void Open(IContext context);

        /// <summary>
        /// Reads given object from the controller.
        /// </summary>
        /// <param name="communicationObject">Communication object to be read.</param>
        /// <param name="controllerAddress">Address of controller or null if it should be detected.</param>
        /// <returns>The object (without record index).</returns>
        byte[] ReadObject(CommunicationObject communicationObject, byte? controllerAddress, IContext context);

        /// <summary>
        /// Builds a programming manager for one controller, using the given description and
        /// context. As elsewhere, the address is nullable.
        /// </summary>
        IProgrammingManager GetProgrammingManager(byte? controllerAddress, IControllerDescription controllerDescription, IContext context);

        /// <summary>
        /// Writes given object to the controller.
        /// </summary>
        /// <param name="communicationObject">Communication object to be written.</param>
        /// <param name="controllerAddress">Address of controller or null if it should be detected.</param>
        /// <param name="source">The object (without record index).</param>
        /// <param name="password">Password if required for the write command.</param>
        void WriteObject(CommunicationObject communicationObject, byte? controllerAddress, byte[] source, IContext context, ushort? password = null);

        /// <summary>
        /// Toggles automatically detection when any device found.
        /// </summary>
        /// <param name="enable"><c>True</c> for enable, <c>false</c> for disable.</param>
        void ToggleAutoDetection(bool enable);
        /// <summary>
        /// Toggles whether or not to accept programming mode characters when auto-detection is enabled
        /// </summary>
        void ToggleProgrammingMode(bool enable);

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a guarded resource is sealed and this connection required any validation key.
        /// </summary>
        event EventHandler<AccessCodesRequiredEventArgs> AccessCodesRequired;

        /// <summary>
        /// Occurs when a there are configured more than one user. In this case an actual user shall type actual password again.
        /// </summary>
        event EventHandler ReenterPasswordRequired;
        
        #endregion
    }
}
