using System;

namespace FenteVo.Communication.ConnectionManager.Visibility
{
    /// <summary>
    /// A visibility condition reads a setpoint or value that has not been read yet.
    /// </summary>
    public class VisibilityCantBeCalculatedException : Exception
    {
    }
}
