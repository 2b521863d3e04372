/*
 * Maps a customization mode to fixed service settings: endpoint base, directory name, registry key
 * path and company string. Callers get the single shared factory from GetInstance and call Create.
 * Create builds a new settings object on every call. That object reads the address override from
 * the environment once, in its constructor, and derives every WCF address from the resulting base.
 */
using System;
using FenteVo.Cooperation;

namespace FenteVo.PersistentStorageModules.Dto.PsParametrization
{
    /// <summary>
    /// Creates the parametrization of the storage service for a customization mode.
    /// </summary>
    public sealed class PsParametrizationFactory
    {
        /// <summary>
        /// Environment variable that, when set, gives the service's base address in place of the mode's own.
        /// </summary>
        public const string AddressVariable = "FENTEVO_PS_ADDRESS";

        /// <summary>
        /// The factory holds no state, so one instance serves all callers.
        /// </summary>
        private static readonly PsParametrizationFactory Instance = new PsParametrizationFactory();

        private PsParametrizationFactory()
        {
        }

        public static PsParametrizationFactory GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Every mode other than the two named cases falls through to the default settings.
        /// </summary>
        public IPsParametrization Create(CustomizationMode mode)
        {
            switch (mode)
            {
                case CustomizationMode.Apm:
                    return new PsParametrizationValues("net.tcp://localhost:8745/Apm/", "Apm PC Suite", @"SOFTWARE\Apm\PersistentStorage", "Apm");
                case CustomizationMode.UnitTests:
                    return new PsParametrizationValues("net.tcp://localhost:8755/FenteVoTests/", "FenteVo PC Suite Tests", @"SOFTWARE\FenteVo\PersistentStorageTests", "FenteVo");
                default:
                    return new PsParametrizationValues("net.tcp://localhost:8735/FenteVo/", "FenteVo PC Suite", @"SOFTWARE\FenteVo\PersistentStorage", "FenteVo");
            }
        }

        /// <summary>
        /// The values of one customization.
        /// </summary>
        private sealed class PsParametrizationValues : IPsParametrization
        {
            public PsParametrizationValues(string wcfPipeUri, string pcSuiteDirectoryName, string baseRegKeyPath, string companyName)
            {
                // Only an unset (null) variable keeps the mode's own base. The override applies to
                // every mode, tests included. It is read anew for each Create call, so a change to
                // the variable shows in the next object created.
                WcfPipeUri = Environment.GetEnvironmentVariable(AddressVariable) ?? wcfPipeUri;
                PcSuiteDirectoryName = pcSuiteDirectoryName;
                BaseRegKeyPath = baseRegKeyPath;
                CompanyName = companyName;
            }

            public string WcfPipeUri { get; }
            public string WcfPipeName => "PersistentStorage";
            /// <summary>
            /// An absolute address on the next port: a TCP port serves one service host here.
            /// </summary>
            public string WcfPipeCallbackName => new UriBuilder(WcfPipeUri) { Port = new Uri(WcfPipeUri).Port + 1 }.Uri + "PersistentStorageCallback";
            /// <summary>
            /// Returns the same string as the callback name, which is already an absolute address.
            /// </summary>
            public string WcfPipeCallbackAddress => WcfPipeCallbackName;
            /// <summary>
            /// Built by plain concatenation, so the base must end with a slash for the name to
            /// become its own path segment.
            /// </summary>
            public string WcfPipeAddress => WcfPipeUri + WcfPipeName;
            public string PsiExtension => ".psi";
            public string PcSuiteDirectoryName { get; }
            public ProgramCode ProgramCode => ProgramCode.FenteVoPersistentStorage;
            /// <summary>
            /// The long size is capped at int.MaxValue, and each read is limited to 1 MiB
            /// (1,048,576 bytes).
            /// </summary>
            public long ClientMaxReceivedMessageSize => int.MaxValue;
            public int ClientMaxBytesPerRead => 1024 * 1024;
            public int ClientMaxArrayLength => int.MaxValue;
            public string BaseRegKeyPath { get; }
            public string CompanyName { get; }
        }
    }
}
