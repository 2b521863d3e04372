/*
 * Change records for the structure tree pair a change type with either add/update data carrying
 * the item's parent group, or move/link data carrying source and destination groups.
 */
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
	public class StructureChangeInfo : ObjectChangeInfo<StructureChangeData>
	{
		/// <summary>
		/// Add and update form; parentGroup is null when the item has no group parent.
		/// </summary>
		internal StructureChangeInfo(WcfConst.CallbackTypes changeType, ItemDto changedItem, GroupDto parentGroup, CoreObjectType coreObjectType) :
			base(new AddUpdateChangeData(coreObjectType, changedItem, parentGroup), changeType)
		{
		}

		/// <summary>
		/// Move, link and delete form; either group may be null.
		/// </summary>
		internal StructureChangeInfo(
			WcfConst.CallbackTypes changeType
			, ItemDto changedItem
			, CoreObjectType coreObjectType
			, GroupDto sourceGroup
			, GroupDto destinationGroup)
			: base(new MoveLinkChangeData(coreObjectType, changedItem, sourceGroup, destinationGroup), changeType)
		{
		}
	}

	public abstract class StructureChangeData
	{
		protected StructureChangeData(CoreObjectType coreObjectType, ItemDto changedItem)
		{
			CoreObjectType = coreObjectType;
			ChangedItem = changedItem;
		}

		public ItemDto ChangedItem { get; private set; }

		public CoreObjectType CoreObjectType { get; private set; }
	}
}
