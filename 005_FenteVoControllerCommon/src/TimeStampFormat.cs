using System;

namespace FenteVo.Controller.Common
{
    [Flags]
    public enum TimeStampFormat
    {
        None = 0,
        HasMilliseconds = 1,
        HasPreMortem = 2,
        IsPreMortemFlagPartOfTimeStamp = 4,
        HasRecordIndex = 8
    }
}
