using System;
using FenteVo.PersistentStorage.PSClient.Properties;

namespace FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes
{
    /// <summary>
    /// The PS server's version (major.minor) is below the client's.
    /// </summary>
    public class ServerIsOlderThanClientException : PSException
    {
        public ServerIsOlderThanClientException(Version server, Version client)
            : base(Resources.ServerIsOlderThanClientException + " " + Format(server) + " < " + Format(client))
        {
            Server = server;
            Client = client;
        }

        public Version Server { get; }
        public Version Client { get; }

        private static string Format(Version v)
        {
            // An unset Build or Revision in Version is -1, so Math.Max shows it as 0; version 2.1
            // is formatted from 2, 1, 0, 0.
            return string.Format(Resources.VersionFormat, v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }
    }
}
