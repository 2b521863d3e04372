using System;
using log4net;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace FenteVo.Cooperation.Logging
{
    public static class LoggingUtils
    {
        #region Static Fields

        /// <summary>
        /// Assumes the default repository is a Hierarchy; any other repository type makes this cast
        /// throw when the class is first used.
        /// </summary>
        public static readonly Hierarchy Hierarchy = (Hierarchy)LogManager.GetRepository();
        public static readonly Logger RootLogger = Hierarchy.Root;

        /// <summary>
        /// The name of the repository that <see cref="Hierarchy"/> is, for loggers asked for by repository.
        /// </summary>
        public static readonly string RepositoryName = Hierarchy.Name;

        #endregion

        #region Methods

        /// <summary>
        /// Lets listeners of the hierarchy react after levels or appenders were changed in code.
        /// </summary>
        public static void RaiseConfigurationChanged()
        {
            Hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
        }

        #endregion
    }
}
