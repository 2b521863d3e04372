/*
 * Raised by ContrSpecFile.LoadFromFile, with the missing file name as its message.
 */
using System;

namespace FenteVo.Library.EngineControlUnit.ContrSpec
{
    public class ContrSpecFileDoesNotExistException: System.ApplicationException
    {
        public ContrSpecFileDoesNotExistException(string message)
            : base(message) { }
    }
}
