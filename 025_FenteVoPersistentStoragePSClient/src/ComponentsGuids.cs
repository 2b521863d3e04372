using System;
using FenteVo.Cooperation;

namespace FenteVo.PersistentStorage.PSClient
{
    /// <summary>
    /// The Guid under which a product keeps its settings in PS.
    /// </summary>
    public static class ComponentsGuids
    {
        public static readonly Guid LicenceService = TransformFenteVoProductToGuid(ProgramCode.LicenceService);

        /// <summary>
        /// One Guid per product code; None and NotAllowed have none (Guid.Empty).
        /// </summary>
        public static Guid TransformFenteVoProductToGuid(ProgramCode product)
        {
            if (product == ProgramCode.None || product == ProgramCode.NotAllowed) return Guid.Empty;
            return new Guid((int)product, 0x5053, 0x4356, 0x46, 0x65, 0x6E, 0x74, 0x65, 0x56, 0x6F, 0x00);
        }
    }
}
