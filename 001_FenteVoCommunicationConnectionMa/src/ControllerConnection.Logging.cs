namespace FenteVo.Communication.ConnectionManager
{
    public partial class ControllerConnection
    {
        private bool _wasTrafficLoggingEnabled;

        /// <summary>
        /// Turns the traffic log off (while many objects are written) and back to how it was.
        /// </summary>
        private void ToggleLogging(bool enable)
        {
            if (!enable)
            {
                _wasTrafficLoggingEnabled = LoggingOperations.IsTrafficLoggingEnabled();
                if (_wasTrafficLoggingEnabled)
                    LoggingOperations.SetTrafficLoggingEnabled(false);
            }
            else if (_wasTrafficLoggingEnabled)
            {
                LoggingOperations.SetTrafficLoggingEnabled(true);
            }
        }
    }
}
