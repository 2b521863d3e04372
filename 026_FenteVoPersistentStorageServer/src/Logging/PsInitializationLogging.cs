using FenteVo.PersistentStorage.Logging;
using log4net.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace FenteVo.PersistentStorage.Server.Logging
{
    public static class PsInitializationLogging
    {
        public static void LogStartupInformations()
        {
            var separatingLine = new string('=', 150);

            var sb = new StringBuilder();
            sb.AppendLine("PersistentStorage is starting.");
            sb.AppendLine(separatingLine);
            sb.AppendLine(string.Format("ServiceVersion = {0}", Assembly.GetExecutingAssembly().GetName().Version));
            sb.AppendLine("WorkingDirectory = " + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            sb.AppendLine(string.Format("WindowsVersion = {0}", Environment.OSVersion));
            sb.AppendLine("MachineName = " + Environment.MachineName);
            sb.AppendLine("UserName = " + Environment.UserName);
            sb.AppendLine("BuildType = " + GetBuildMode());
            sb.AppendLine(separatingLine);
            sb.AppendLine("List of assemblies:");
            foreach (var assembly in Assembly.GetExecutingAssembly().GetReferencedAssemblies().OrderBy(a => a.FullName))
            {
                sb.AppendLine("  " + assembly.FullName);
            }
            sb.AppendLine(separatingLine);

            PsLogger.Instance.LogMessage(typeof(PsInitializationLogging), LogLevel.Info, sb.ToString());
        }

        private static string GetBuildMode()
        {
#if DEBUG
            return "Debug";
#else
            return "Release";
#endif
        }
    }
}
