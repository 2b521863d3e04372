using System;

namespace FenteVo.PersistentStorage.ImportExport
{
    /// <summary>
    /// The inner id (1, 2, …) that an export gives an item, beside the item's Guid.
    /// </summary>
    internal class GuidId
    {
        public GuidId(int innerId, Guid itemId)
        {
            InnerId = innerId;
            ItemId = itemId;
        }

        public int InnerId { get; }
        public Guid ItemId { get; }
    }
}
