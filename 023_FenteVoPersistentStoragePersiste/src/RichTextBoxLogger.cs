namespace FenteVo.PersistentStorage.PersistentStorageImportShared
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using FenteVo.PersistentStorage.ImportExport;
    using FenteVo.PersistentStorage.Logging;

    /// <summary>
    /// Rich text logger
    /// </summary>
    internal class RichTextBoxLogger: ILogger
    {
        /// <summary>
        /// The control
        /// </summary>
        private readonly RichTextBox _control;

        /// <summary>
        /// The invoke check function
        /// </summary>
        private readonly Func<bool> _isInvokeRequiredFunc;

        /// <summary>
        /// Initializes a new instance of the <see cref="RichTextBoxLogger"/> class.
        /// </summary>
        /// <param name="control">The control</param>
        /// <param name="isInvokeRequiredFunc">The invoke check function</param>
        public RichTextBoxLogger(RichTextBox control, Func<bool> isInvokeRequiredFunc)
        {
            _control = control;
            _isInvokeRequiredFunc = isInvokeRequiredFunc;
        }

        /// <summary>
        /// Logs message
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="level">The level</param>
        /// <param name="message">The message</param>
        /// <param name="setting">The setting</param>
        public void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null)
        {
            // The check is supplied by the caller, so this logger can serve controls whose thread
            // is decided elsewhere.
            if (_isInvokeRequiredFunc())
            {
                // Re-enters the same method on the control's thread, where the check is expected
                // to be false so the text branch runs.
                Action action = () => { LogMessage(sender, level, message, setting); };
                // Invoke blocks until the UI thread has appended the text, which keeps messages in
                // the order they were logged.
                _control.Invoke((Delegate)action);
            }
            else
            {
                // Collapsing the selection at the end makes the colour apply only to the appended
                // text, not to earlier lines.
                _control.Select(_control.TextLength, 0);
                _control.SelectionColor = GetTextColor(level, setting);
                _control.AppendText(message + Environment.NewLine);
            }
        }

        /// <summary>
        /// Gets the text color regarding to <see cref="LogLevel"/>
        /// </summary>
        /// <param name="level">The log level</param>
        /// <param name="setting">The setting</param>
        /// <exception cref="ArgumentOutOfRangeException">If a control log level is unknown</exception>
        private Color GetTextColor(LogLevel level, LoggerSetting setting)
        {
            // An explicit colour in the setting overrides the level colour; a null setting or null
            // colour falls back to the level.
            if (setting != null)
            {
                if (setting.TextColor != null)
                {
                    return setting.TextColor.Value;
                }
            }

            switch (level)
            {
                case LogLevel.Error:
                    return MessageColor.Error;
                case LogLevel.Warning:
                    return MessageColor.Warning;
                case LogLevel.Info:
                    return MessageColor.Info;
                default:
                    // Any level added to LogLevel without a case here fails at log time instead of
                    // choosing a colour.
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }
    }
}
