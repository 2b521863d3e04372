/*
 * Enumerations for back panel terminals: their orientation, combinable group flags, and whether a
 * configuration holds inputs or outputs.
 */
using System;

namespace FenteVo.NanoEdit.Shared.BackPanel
{
    public enum TerminalOrientation
    {
        RoundRight,
        RoundBottom,
        RoundLeft,
        RoundTop,
    }

    /// <summary>
    /// All is 3, the bitwise union of Inputs 1 and Outputs 2, so groups combine and test with
    /// bitwise operators.
    /// </summary>
    [Flags]
    public enum TerminalGroup
    {
        None = 0,
        Inputs = 1,
        Outputs = 2,
        All = 3
    }

    public enum TerminalConfigurationType
    {
        Inputs,
        Outputs
    }   
}
