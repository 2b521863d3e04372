/*
 * Packages a structure-change callback for subscribers: the callback type plus a
 * StructureChangeData object whose shape depends on the internal constructor used, one parent
 * group for Add and Update, a source and destination group for Link and Move.
 */
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
    public class StructureChangedEventArgs
    {
        // for Add, Update
        internal StructureChangedEventArgs(WcfConst.CallbackTypes changeType, ItemDto changedItem, GroupDto parentGroup, CoreObjectType coreObjectType)
            : this(changeType)
        {
            StructureChangeData = new AddUpdateChangeData(coreObjectType, changedItem, parentGroup);
        }
        // for Link, Move
        internal StructureChangedEventArgs(WcfConst.CallbackTypes changeType, ItemDto changedItem, CoreObjectType coreObjectType, GroupDto sourceGroup, GroupDto destinationGroup)
            : this(changeType)
        {
            StructureChangeData = new MoveLinkChangeData(coreObjectType, changedItem, sourceGroup, destinationGroup);
        }

        /// <summary>
        /// Both internal constructors chain to this one through this(), so ChangeType is set before
        /// the change data is built.
        /// </summary>
        private StructureChangedEventArgs(WcfConst.CallbackTypes changeType) 
        {
            ChangeType = changeType;
        }

        public WcfConst.CallbackTypes ChangeType { get; private set; }

        public StructureChangeData StructureChangeData { get; private set; }
    }
}
