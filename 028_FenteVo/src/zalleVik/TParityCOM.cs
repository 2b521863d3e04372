/*
 * COM parity enum with values 0, 1 and 2, matched across assemblies by its TypeIdentifier scope
 * and name.
 */
namespace FenteVo.zalleVik
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("3F8E57F6-8253-45FE-9A0E-B8D295E5FDF2"), TypeIdentifier("07193200-29ac-4711-b6ac-679ce4e07004", "FenteVo.zalleVik.TParityCOM")]
    public enum TParityCOM
    {
        parcNone = 0,
        parEven = 1,
        parcOdd = 2
    }
}
