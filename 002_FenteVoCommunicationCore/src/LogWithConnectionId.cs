/*
 * Forwards every ILog call to a wrapped log4net logger and puts the connection id in front of
 * text. String messages and format strings become "<id> – <text>". Non-string message objects,
 * exceptions, format arguments and providers pass through unchanged. The level checks and Logger
 * return the wrapped logger's values, so log4net level filtering and repository settings apply
 * exactly as on the wrapped logger. HidQueue creates one per device path, keyed by
 * HidConnection.ToString.
 */
using System;
using log4net;
using log4net.Core;
using log4net.Repository;

namespace FenteVo.Communication.Core
{
    /// <summary>  Wrap log4net ILog interface and add prefix </summary>
    public class LogWithConnectionId: ILog, ILoggerWrapper
    {
        /// <summary>
        /// The logger that receives every call; the wrapper has no output of its own.
        /// </summary>
        private readonly ILog _log;
        /// <summary>
        /// Text put before each message; fixed for the wrapper's lifetime.
        /// </summary>
        private readonly string _connectionId;
        
        /// <summary>
        /// Returns the wrapped logger's level check, so code guarded by it skips work exactly as it
        /// would on that logger.
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return _log.IsDebugEnabled; }
        }

        public bool IsInfoEnabled
        {
            get { return _log.IsInfoEnabled; }
        }

        public bool IsWarnEnabled
        {
            get { return _log.IsWarnEnabled; }
        }

        public bool IsErrorEnabled
        {
            get { return _log.IsErrorEnabled; }
        }

        public bool IsFatalEnabled
        {
            get { return _log.IsFatalEnabled; }
        }

        /// <summary>
        /// Gives ILoggerWrapper access to the underlying logger; anything logged through it
        /// directly gets no prefix.
        /// </summary>
        public ILogger Logger
        {
            get { return _log.Logger; }
        }

        /// <summary>
        /// The Guid is converted to its default hyphenated text form before use as the prefix.
        /// </summary>
        public LogWithConnectionId(ILog log, Guid connectionId) :
            this(log, connectionId.ToString())
        {   
        }

        public LogWithConnectionId(ILog log, string connectionId)
        {  
            _log = log;
            _connectionId = connectionId;
        }

        public void Debug(object message)
        {
            // Non-string messages reach the wrapped log as they are, so log4net's object rendering
            // still applies to them.
            _log.Debug(AddPrefixIfString(message));
        }

        public void Debug(object message, Exception exception)
        {
            // The exception is passed separately and gets no prefix; only string message text
            // changes.
            _log.Debug(AddPrefixIfString(message), exception);
        }

        public void DebugFormat(string format, params object[] args)
        {
            // The format string, not the formatted result, is prefixed, so the wrapped logger
            // still formats only when its level is enabled.
            _log.DebugFormat(AddPrefix(format), args);
        }

        public void DebugFormat(string format, object arg0)
        {
            _log.DebugFormat(AddPrefix(format), arg0);
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            _log.DebugFormat(AddPrefix(format), arg0, arg1);
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            _log.DebugFormat(AddPrefix(format), arg0, arg1, arg2);
        }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            // The provider is passed through and governs how the arguments are formatted.
            _log.DebugFormat(provider, AddPrefix(format), args);
        }

        public void Info(object message)
        {
            _log.Info(AddPrefixIfString(message));
        }

        public void Info(object message, Exception exception)
        {
            _log.Info(AddPrefixIfString(message), exception);
        }

        public void InfoFormat(string format, params object[] args)
        {
            _log.InfoFormat(AddPrefix(format), args);
        }

        public void InfoFormat(string format, object arg0)
        {
            _log.InfoFormat(AddPrefix(format), arg0);
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            _log.InfoFormat(AddPrefix(format), arg0, arg1);
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            _log.InfoFormat(AddPrefix(format), arg0, arg1, arg2);
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.InfoFormat(provider, AddPrefix(format), args);
        }

        public void Warn(object message)
        {
            _log.Warn(AddPrefixIfString(message));
        }

        public void Warn(object message, Exception exception)
        {
            _log.Warn(AddPrefixIfString(message), exception);
        }

        public void WarnFormat(string format, params object[] args)
        {
            _log.WarnFormat(AddPrefix(format), args);
        }

        public void WarnFormat(string format, object arg0)
        {
            _log.WarnFormat(AddPrefix(format), arg0);
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            _log.WarnFormat(AddPrefix(format), arg0, arg1);
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            _log.WarnFormat(AddPrefix(format), arg0, arg1, arg2);
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.WarnFormat(provider, AddPrefix(format), args);
        }

        public void Error(object message)
        {
            _log.Error(AddPrefixIfString(message));
        }

        public void Error(object message, Exception exception)
        {
            // Error and Fatal follow the same rule as Debug: only the message text or format gains
            // the id.
            _log.Error(AddPrefixIfString(message), exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            _log.ErrorFormat(AddPrefix(format), args);
        }

        public void ErrorFormat(string format, object arg0)
        {
            _log.ErrorFormat(AddPrefix(format), arg0);
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            _log.ErrorFormat(AddPrefix(format), arg0, arg1);
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            _log.ErrorFormat(AddPrefix(format), arg0, arg1, arg2);
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.ErrorFormat(provider, AddPrefix(format), args);
        }

        public void Fatal(object message)
        {
            _log.Fatal(AddPrefixIfString(message));
        }

        public void Fatal(object message, Exception exception)
        {
            _log.Fatal(AddPrefixIfString(message), exception);
        }

        public void FatalFormat(string format, params object[] args)
        {
            _log.FatalFormat(AddPrefix(format), args);
        }

        public void FatalFormat(string format, object arg0)
        {
            _log.FatalFormat(AddPrefix(format), arg0);
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            _log.FatalFormat(AddPrefix(format), arg0, arg1);
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            _log.FatalFormat(AddPrefix(format), arg0, arg1, arg2);
        }

        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            _log.FatalFormat(provider, AddPrefix(format), args);
        }

        /// <summary>
        /// Only an actual string is prefixed; an object whose ToString produces text, such as a
        /// StringBuilder, is logged without the id.
        /// </summary>
        private object AddPrefixIfString(object message)
        {
            var stringMessage = message as string;
            if (stringMessage != null)
            {
                return AddPrefix(stringMessage);
            }

            return message;
        }

        private string AddPrefix(string message)
        {
            // With the id "HID1" and the message "Thread failed." the logged text is "HID1 –
            // Thread failed."; the separator is an en dash between spaces.
            return _connectionId + " – " + message;
        }
    }
}
