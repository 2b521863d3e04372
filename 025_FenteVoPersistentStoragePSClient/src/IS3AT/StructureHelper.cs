/*
 * Relays storage events about groups and controllers as StructureChanged notifications and builds
 * Structure trees on request, through one shared instance. After RegisterPsClient attaches
 * handlers to the event client, each add, update, delete, link or move callback is narrowed to
 * controller and group items. The item and its groups are then fetched through PSClient and
 * wrapped in StructureChangeInfo records inside StructuresChangedEventArgs. A bulk add raises one
 * event carrying all of its records. GetStructure loads all groups and controllers and hands them
 * to the Structure constructor.
 */
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorageModules.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
	public class StructureHelper : BaseHelperClass
	{
		#region Events and delegates
		public event StructureChangedEventHandler StructureChanged;
		#endregion

		#region Private Properties
		/// <summary>
		/// Single instance handed out by GetInstance, created once with the class.
		/// </summary>
		private static StructureHelper Instance { get; } = new StructureHelper();
		#endregion

		#region Protected Properties
		protected override CoreObjectType DataType => CoreObjectType.Group;
		#endregion

		#region Private Methods
		/// <summary>
		/// Fetches the item and its first parent group; item types other than controller and group
		/// raise nothing.
		/// </summary>
		private void CallAddOrUpdateStructureChanged(CoreObjectType type, Guid itemId, WcfConst.CallbackTypes changeType)
		{
			if (type == CoreObjectType.Controller || type == CoreObjectType.Group)
			{
				var changedItem = GetItem(type, itemId);
				var changedItemParentGroup = GetParentGroup(changedItem);
				StructureChanged?.Invoke(
					this
					, new StructuresChangedEventArgs(new StructureChangeInfo(changeType, changedItem, changedItemParentGroup, type)));
			}
		}

		/// <summary>
		/// Returns before any fetch when nobody listens or the batch has no controllers or groups.
		/// Otherwise each id becomes one record and all of them go out in a single event, so two
		/// controllers and one group give three records.
		/// </summary>
		private void CallBulkAddOrUpdateStructureChanged(SerializableDictionary<CoreObjectType, List<Guid>> items, WcfConst.CallbackTypes changeType)
		{
			if (StructureChanged == null)
				return;

			if (!items.ContainsKey(CoreObjectType.Controller) && !items.ContainsKey(CoreObjectType.Group))
				return;

			var array = new List<StructureChangeInfo>();

			foreach (var pair in items.Where(x => x.Key == CoreObjectType.Controller || x.Key == CoreObjectType.Group))
			{
				foreach (var id in pair.Value)
				{
					var changedItem = GetItem(pair.Key, id);
					var changedItemParentGroup = GetParentGroup(changedItem);
					array.Add(new StructureChangeInfo(changeType, changedItem, changedItemParentGroup, pair.Key));
				}
			}

			StructureChanged(this, new StructuresChangedEventArgs(array));
		}

		/// <summary>
		/// A deleted item is reported through a new DTO built from its id alone, with no fetch and
		/// both groups null.
		/// </summary>
		private void CallDeleteUpdateStructureChanged(CoreObjectType type, Guid itemId)
		{
			ItemDto item;
			switch (type)
			{
				case CoreObjectType.Controller:
					item = new ControllerDto(itemId);
					break;

				case CoreObjectType.Group:
					item = new GroupDto(itemId);
					break;

				default:
					return;
			}

			StructureChanged?.Invoke(
				this
				, new StructuresChangedEventArgs(new StructureChangeInfo(WcfConst.CallbackTypes.Deleted, item, type, null, null)));
		}

		/// <summary>
		/// Both ids are looked up as groups, whatever kinds the caller reports for them.
		/// </summary>
		private void CallLinkMovedStructureChanged(CoreObjectType type, Guid itemId, Guid fromItemId, Guid toItemId, WcfConst.CallbackTypes changeType)
		{
			if (type == CoreObjectType.Controller || type == CoreObjectType.Group)
			{
				var rtd = GetItem(type, itemId);
				var fromGroup = GetGroupDtoById(fromItemId);
				var toGroup = GetGroupDtoById(toItemId);
				StructureChanged?.Invoke(
					this
					, new StructuresChangedEventArgs(new StructureChangeInfo(changeType, rtd, type, fromGroup, toGroup)));
			}
		}

		private void EventClient_DataAdded(CoreObjectType type, Guid itemId)
		{
			CallAddOrUpdateStructureChanged(type, itemId, WcfConst.CallbackTypes.Added);
		}

		private void EventClient_DataDeleted(CoreObjectType type, Guid itemId)
		{
			CallDeleteUpdateStructureChanged(type, itemId);
		}

		private void EventClient_DataBulkAdded(SerializableDictionary<CoreObjectType, List<Guid>> items)
		{
			CallBulkAddOrUpdateStructureChanged(items, WcfConst.CallbackTypes.Added);
		}

		private void EventClient_LinkMoved(CoreObjectType type, Guid itemId, CoreObjectType fromType, Guid fromItemId, CoreObjectType toType, Guid toItemId)
		{
			CallLinkMovedStructureChanged(type, itemId, fromItemId, toItemId, WcfConst.CallbackTypes.GroupLinkMoved);
		}

		/// <summary>
		/// Only the first group id in the links is reported, as the destination with an empty
		/// source id; a link set without groups raises nothing.
		/// </summary>
		private void EventClient_LinksAdded(CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> links)
		{
			if (!links.ContainsKey(CoreObjectType.Group) || links[CoreObjectType.Group].Count == 0)
				return;
			CallLinkMovedStructureChanged(type, itemId, Guid.Empty, links[CoreObjectType.Group][0], WcfConst.CallbackTypes.GroupLinkAdded);
		}

		/// <summary>
		/// Mirrors the add case: the first group id becomes the source and the destination id is
		/// empty.
		/// </summary>
		private void EventClient_LinksDeleted(CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> links)
		{
			if (!links.ContainsKey(CoreObjectType.Group) || links[CoreObjectType.Group].Count == 0)
				return;
			CallLinkMovedStructureChanged(type, itemId, links[CoreObjectType.Group][0], Guid.Empty, WcfConst.CallbackTypes.GroupLinkDeleted);
		}

		private List<ControllerDto> GetControllers()
		{
			var controllers = PSClient.SelectAll(CoreObjectType.Controller);

			if (controllers != null)
			{
				// A null result from SelectAll gives null here, which makes GetStructure return
				// null.
				return controllers.Cast<ControllerDto>().ToList();
			}

			return null;
		}

		private GroupDto GetGroupDtoById(Guid itemId)
		{
			return PSClient.GetSingle(CoreObjectType.Group, itemId) as GroupDto;
		}

		private List<GroupDto> GetGroups()
		{
			// The filter accepts every group, so all groups are loaded.
			Func<GroupDto, bool> filter = dto => true;
			return GetItems(filter, PSClient);
		}

		private ItemDto GetItem(CoreObjectType type, Guid itemId)
		{
			return PSClient.GetSingle(type, itemId) as ItemDto;
		}

		/// <summary>
		/// Returns null when the item or its parents are missing or it has no group parent;
		/// otherwise it resolves the first listed group parent.
		/// </summary>
		private GroupDto GetParentGroup(ItemDto item)
		{
			if (item == null || item.Parents == null || !item.Parents.ContainsKey(CoreObjectType.Group))
			{ return null; }
			else
			{ return GetGroupDtoById(item.Parents[CoreObjectType.Group][0]); }
		}
		#endregion

		#region Public Methods

		public static StructureHelper GetInstance()
		{
			return Instance;
		}

		/// <summary>
		/// Returns null when no client is registered, when either list fails to load, or when
		/// parentGroup's id is not among the loaded groups; a null parentGroup builds the whole
		/// tree from the root.
		/// </summary>
		public Structure GetStructure(GroupDto parentGroup)
		{
			if (PSClient != null)
			{
				var groups = GetGroups();
				var controllers = GetControllers();

				if (groups != null &&
					controllers != null &&
					(parentGroup == null || groups.Exists(p => p.Id == parentGroup.Id)))
				{
					if (parentGroup != null)
					{
						// Swaps in the freshly loaded copy, so the tree follows the current child
						// ids rather than those on the caller's object.
						parentGroup = groups.FirstOrDefault(p => p.Id == parentGroup.Id);
					}

					return new Structure(
						parentGroup
						, groups
						, controllers);
				}
			}
			return null;
		}

		/// <summary>
		/// The base registration runs first; handlers are attached only when an event client is
		/// passed.
		/// </summary>
		public override void RegisterPsClient(PsClient client, WcfEventClient eventClient = null)
		{
			base.RegisterPsClient(client, eventClient);

			if (eventClient != null)
			{
				eventClient.DataAdded += EventClient_DataAdded;
				eventClient.DataBulkAdded += EventClient_DataBulkAdded;
				eventClient.DataDeleted += EventClient_DataDeleted;
				eventClient.DataUpdated += EventClient_DataUpdated;
				eventClient.LinkMoved += EventClient_LinkMoved;
				eventClient.LinksAdded += EventClient_LinksAdded;
				eventClient.LinksDeleted += EventClient_LinksDeleted;
			}
		}
		#endregion

		/// <summary>
		/// Updates share the add path and differ only in the reported change type.
		/// </summary>
		private void EventClient_DataUpdated(CoreObjectType type, Guid itemId)
		{
			CallAddOrUpdateStructureChanged(type, itemId, WcfConst.CallbackTypes.Updated);
		}
	}
}
