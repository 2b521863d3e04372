namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Branch of the controller application (<see cref="FenteVo.Controller.Configuration.ApplicationInfo.Branch"/>);
    /// the marine branch has its own LED layout.
    /// </summary>
    public enum ApplicationBranch
    {
        Standard = 0,
        Marine = 1
    }
}
