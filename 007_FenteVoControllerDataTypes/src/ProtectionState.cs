/*
 * Combinable status flags for a protection; zero, NotActive, means no flag is set.
 */
using System;

namespace FenteVo.Controller.DataTypes
{
    [Flags]
    public enum ProtectionState
    {
        NotActive = 0x0,
        Delay = 0x1,
        Active = 0x2,
        NotConfirmed = 0x4
    }
}
