/*
 * COM enum of seven priority levels declared in ascending order from 0 to 6, matched across
 * assemblies by its TypeIdentifier scope and name.
 */
namespace FenteVo.zalleVik
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("C7181D79-A9E4-47EC-8BC7-2ED655C6C37B"), TypeIdentifier("07193200-29ac-4711-b6ac-679ce4e07004", "FenteVo.zalleVik.TThreadPriorityCOM")]
    public enum TThreadPriorityCOM
    {
        tpcIdle = 0,
        tpcLowest = 1,
        tpcLower = 2,
        tpcNormal = 3,
        tpcHigher = 4,
        tpcHighest = 5,
        tpcTimeCritical = 6
    }
}
