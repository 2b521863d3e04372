namespace FenteVo.GlobalShared
{
    /// <summary>
    /// Which parts an application version carries.
    /// </summary>
    public enum ApplicationVersionType
    {
        MajorMinor,
        MajorMinorPatch,
        MajorMinorPatchBuild
    }
}
