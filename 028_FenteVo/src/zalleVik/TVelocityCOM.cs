/*
 * COM enum with four values declared in order from 0 to 3; the Velocity enum gives each same-named
 * member the same number.
 */
namespace FenteVo.zalleVik
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("C763A1DE-8B6D-4DAB-95A9-150937ED9EF6"), TypeIdentifier("07193200-29ac-4711-b6ac-679ce4e07004", "FenteVo.zalleVik.TVelocityCOM")]
    public enum TVelocityCOM
    {
        velc19200 = 0,
        velc38400 = 1,
        velc57600 = 2,
        velc115200 = 3
    }
}
