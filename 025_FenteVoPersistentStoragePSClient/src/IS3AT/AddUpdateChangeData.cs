using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
    /// <summary>
    /// Class being used for specifying changed item
    /// </summary>
    public class AddUpdateChangeData : StructureChangeData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddUpdateChangeData" /> class.
        /// </summary>
        /// <param name="coreObjectType">Type of the core object.</param>
        /// <param name="changedItem">The changed item.</param>
        /// <param name="parentGroup">The parent group.</param>
        public AddUpdateChangeData(CoreObjectType coreObjectType, ItemDto changedItem, GroupDto parentGroup) : base(coreObjectType, changedItem)
        {
            // The parent group is held next to the changed item so listeners can place the item in
            // the structure; it may be null.
            ParentGroup = parentGroup;
        }

        /// <summary>
        /// Gets the parent group.
        /// </summary>
        /// <value>
        /// The parent group.
        /// </value>
        public GroupDto ParentGroup { get; private set; }
    }
}
