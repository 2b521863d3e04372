using System;
using FenteVo.PersistentStorage.Logging;

namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    /// <summary>
    /// This class defines constants for implementations of PersistentStorage class.
    /// </summary>
    public static class PSConstants
    {
        #region Operation Status Types Enum

        /// <summary>
        /// Possible states of Persistent Storage operations.
        /// </summary>
        public enum PSOperationStatus
        {
            /// <summary>
            /// The requested PS operation was <b>successfull</b>.
            /// </summary>
            Successfull = 0,

            /// <summary>
            /// <b><i>Error:</i></b> <br/>
            /// General Persistent Storage error.
            /// </summary>
            PersistentStorageError = 1,

            /// <summary>
            /// <b><i>Error:</i></b> <br/>
            /// Persistent Storage is not ready.
            /// </summary>
            PSNotReady = 2,

            /// <summary>
            /// <b><i>Warning:</i></b> <br/>
            /// Requested module was not found.
            /// </summary>
            ModuleIDNotFound = 3,

            /// <summary>
            /// <b><i>Warning:</i></b> <br/>
            /// Requested item was not found.
            /// </summary>
            ItemIDNotFound = 4,

            /// <summary>
            /// <b><i>Operation failed:</i></b> <br/>
            /// <blockquote>Concurrency Violation</blockquote>
            /// </summary>
            ItemUsed = 5,

            /// <summary>
            /// <b><i>Operation failed:</i></b> <br/>
            /// <blockquote>Null Buffer Detected</blockquote>
            /// </summary>
            NullBuffer = 6
        }

        #endregion

        #region Changed Status Event Delegate ----------------------------------

        /// <summary>
        /// Represents delegate of event pointer.
        /// </summary>
        /// <param name="sender">Instance of object calling the event.</param>
        /// <param name="newState">New state, that was changed.</param>
        public delegate void ChangedEventHandler(object sender, PSStatusType newState);

        #endregion

        #region LogObjMessage Event Delegate -----------------------------------

        /// <summary>
        /// Represents delegate of event pointer.
        /// </summary>
        /// <param name="sender">Instance of object calling the event.</param>
        /// <param name="text">Message text.</param>
        /// <param name="level">Message level.</param>
        public delegate void LogObjMessageHandler(object sender, string text, LogLevel level = LogLevel.Info);

        #endregion

        #region MessageLog Event Delegate -------------------------------------

        /// <summary>
        /// Represents delegate of event pointer.
        /// </summary>
        /// <param name="text">Message text.</param>
        /// <param name="level">Message level.</param>
        internal delegate void MessageLogHandler(string text, LogLevel level = LogLevel.Info);

        #endregion

        #region Constants ------------------------------------------------------

        /// <summary>
        /// Extension delimeter in FileSystem uri.
        /// </summary>
        internal const string FileSystemExtDelimeter = ".";

        /// <summary>
        /// Directory delimeter in FileSystem uri.
        /// </summary>
        internal static readonly string[] FileSystemDirDelimeter = { System.IO.Path.DirectorySeparatorChar.ToString() };

        /// <summary>
        /// Root delimeter in FileSystem uri.
        /// </summary>
        internal const string FileSystemRootDelimeter = ":";

        /// <summary>
        /// Configuration extension in FileSystem.
        /// </summary>
        internal const string ConfigExtension = "xml";

        /// <summary>
        /// Extension of temporary configuration in FileSystem.
        /// </summary>
        internal const string ItemTempExtension = "temp";

        /// <summary>
        /// Default PersistentStorage implementation name.
        /// </summary>
        internal const string PSFileSystem = "FileSystem";

        /// <summary>
        /// Possible states of Persistent Storage.
        /// </summary>
        public enum PSStatusType
        {
            /// <summary>
            /// Not connected to PS dll imlementation
            /// </summary>
            NotConnected,

            /// <summary>
            /// Not ready - waiting for initialization
            /// </summary>
            NotInicialized,

            /// <summary>
            /// Ready to communicate with client applications - initialized
            /// </summary>
            Ready
        }
        #endregion
    }
}
