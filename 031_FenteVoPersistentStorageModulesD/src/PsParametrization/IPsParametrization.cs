using FenteVo.Cooperation;

namespace FenteVo.PersistentStorageModules.Dto.PsParametrization
{
    /// <summary>
    /// Pipe names, client limits and paths that a host supplies for the storage service.
    /// </summary>
    public interface IPsParametrization
    {
        /// <summary>
        /// Base URI of the named pipe for the service.
        /// </summary>
        string WcfPipeUri { get; }
        /// <summary>
        /// Name of the service pipe.
        /// </summary>
        string WcfPipeName { get; }
        /// <summary>
        /// Name of the callback pipe.
        /// </summary>
        string WcfPipeCallbackName { get; }

        /// <summary>
        /// Address of callback channel for full communication<para />
        /// path scheme : Namespace/PipeBaseName<para />
        /// util scheme : mgmServiceAddress IS A namespace (created as SharedMemory OR in CacheDir)<para />
        /// sigName     IS A name of pipe LOCAL IS TRUE <para />
        /// sigName     IS A path REMOTE IS TRUE connection string for pipe (created as NamedPipe OR in Service Baseox by ClientHandler)
        /// </summary>
        string WcfPipeCallbackAddress { get; }

        /// <summary>
        /// Full address of the service pipe.
        /// </summary>
        string WcfPipeAddress   {get;}

        /// <summary>
        /// extension of controller item data
        /// </summary>
        string PsiExtension { get; }

        /// <summary>
        /// Name of the directory used for the program's files.
        /// </summary>
        string PcSuiteDirectoryName { get; }

        /// <summary>
        /// ProgramCode comes from the shared cooperation library.
        /// </summary>
        ProgramCode ProgramCode { get; }

        /// <summary>
        /// Client max message size in bytes.
        /// </summary>
        long ClientMaxReceivedMessageSize { get; }

        /// <summary>
        /// Client maximum bytes flowing in one read.
        /// </summary>
        int ClientMaxBytesPerRead { get; }

        /// <summary>
        /// Client maximum array length.
        /// </summary>
        int ClientMaxArrayLength { get; }

        /// <summary>
        /// Base registry path.
        /// </summary>
        string BaseRegKeyPath { get;}
        /// <summary>
        /// Company name value that the host supplies.
        /// </summary>
        string CompanyName { get;}
    }
}
