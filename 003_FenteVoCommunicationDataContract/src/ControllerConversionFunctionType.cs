/*
 * Unit conversion functions numbered from 0, with None at -1 and Unknown at -2 kept apart.
 */
namespace FenteVo.Communication.DataContracts
{
    public enum ControllerConversionFunctionType : int
    {
        Unknown = -2,
        None = -1,
        ConvertDegCToDegF = 0,
        ConvertBarToPsi   = 1,
        ConvertLphToGph   = 2,
        ConvertkWToDeckW  = 3,
        ConvertLiterToGallon = 4,
        ConvertKmToMile = 5,
    }
} 
