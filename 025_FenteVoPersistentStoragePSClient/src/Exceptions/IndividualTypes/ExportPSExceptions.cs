using System;

namespace FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes
{
    /// <summary>
    /// What an export was writing when it failed.
    /// </summary>
    public enum ExportFileKind
    {
        Fd,
        File,
        Setting
    }

    /// <summary>
    /// An export package that could not be written.
    /// </summary>
    public class ExportSavingPSException : PSException
    {
        public ExportSavingPSException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }

    /// <summary>
    /// A file of an export (field data, an outside file, a setting) that could not be written.
    /// </summary>
    public class ExportSavingFilePSException : PSException
    {
        public ExportSavingFilePSException(Exception innerException, ExportFileKind kind, string path)
            : base(kind + " " + path + ": " + innerException.Message, innerException)
        {
            Kind = kind;
            Path = path;
        }

        public ExportFileKind Kind { get; }
        public string Path { get; }
    }

    /// <summary>
    /// The temporary folder of an export that could not be made.
    /// </summary>
    public class ExportCreatingTempDirectoryPSException : PSException
    {
        public ExportCreatingTempDirectoryPSException(Exception innerException, string directory)
            : base(directory + ": " + innerException.Message, innerException)
        {
        }
    }
}
