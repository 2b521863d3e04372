/*
 * Turns flat lists of groups and controllers into a tree in which each node holds one group (null
 * for the root), its child nodes and its child controllers. Construction recurses over the shared
 * lists and removes each group once it is attached, so a group lands in at most one node and the
 * caller's lists are changed. A root node takes items with no group parent, and a group node
 * follows its own child ids.
 */
using FenteVo.PersistentStorageModules.Dto;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.PersistentStorage.PSClient.IS3AT
{
	public class Structure
	{
		internal Structure(
			GroupDto groupDto
			, List<GroupDto> groups
			, List<ControllerDto> controllers)
		{
			GroupDto = groupDto;

			// Groups load first, so nested nodes take their controllers out of the shared list
			// before this node looks for its own.
			LoadChildsGroups(groups, controllers);
			LoadChildControllers(controllers);
		}

		public List<ControllerDto> ChildControllers { get; private set; }

		public List<Structure> ChildGroups { get; private set; }

		public GroupDto GroupDto { get; private set; }

		private void LoadChildControllers(List<ControllerDto> controllers)
		{
			ChildControllers = new List<ControllerDto>();
			if (GroupDto == null)
			{
				// root selected
				foreach (var cont in controllers.FindAll(p => !p.Parents.ContainsKey(CoreObjectType.Group)))
				{
					ChildControllers.Add(cont);
				}
			}
			else
			{
				// group selected
				if (GroupDto.Childs.ContainsKey(CoreObjectType.Controller))
				{
					foreach (var controllerId in GroupDto.Childs[CoreObjectType.Controller])
					{
						var child = controllers.FirstOrDefault(p => p.Id == controllerId);
						if (child != null)
						{
							ChildControllers.Add(child);
							// Removing the match stops a controller listed under several groups
							// from being attached again by a later node.
							controllers.Remove(child);
						}
					}
				}
			}
		}

		private void LoadChildsGroups(List<GroupDto> groups, List<ControllerDto> controllers)
		{
			ChildGroups = new List<Structure>();
			if (GroupDto == null)
			{
				// root selected
				for (int i = 0; i < groups.Count; i++)
				{
					var grp = groups[i];

					if (!grp.Parents.ContainsKey(CoreObjectType.Group))
					{
						// The group is removed before recursing so nested calls cannot pick it
						// again; the scan restarts from the start because nested calls may also
						// remove items before this slot.
						groups.RemoveAt(i);
						ChildGroups.Add(new Structure(grp, groups, controllers));
						i = -1;
					}
				}
			}
			else
			{
				// group selected
				if (GroupDto.Childs.ContainsKey(CoreObjectType.Group))
				{
					foreach (var groupId in GroupDto.Childs[CoreObjectType.Group])
					{
						// Ids with no match, such as groups already attached elsewhere, are
						// skipped.
						var child = groups.FirstOrDefault(p => p.Id == groupId);
						if (child != null)
						{
							groups.Remove(child);
							ChildGroups.Add(new Structure(child, groups, controllers));
						}
					}
				}
			}
		}
	}
}
