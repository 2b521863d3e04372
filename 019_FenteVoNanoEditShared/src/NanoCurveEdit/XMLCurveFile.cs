/*
 * Exception types with no members of their own, told apart only by type when thrown and caught.
 */
using System;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
    public class XMLCurveFileNotExistException : ApplicationException
    {
    }


    public class XMLCurveFileCorruptedException : ApplicationException
    {
    }

    public class XMLCurveIncorrectVersion : ApplicationException
    {
    }
}
