namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    /// <summary>
    /// Controller types of the configuration tool's families (SuppControllerId.ControllerType).
    /// </summary>
    public enum ControllerTypeDto : byte
    {
        InteliExp = 1,
        InteliLite,
        CLD
    }
}
