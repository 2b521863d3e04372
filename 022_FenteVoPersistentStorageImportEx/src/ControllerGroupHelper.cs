/*
 * Rebuilds an HMI project's controller group tree so that mapped controllers missing from it are
 * placed under a tree taken from the server. Each controller id in the project's mapping table is
 * searched recursively in OriginalControllerGroup, splitting the ids into those already placed and
 * those not. When some ids are not placed, the tree is replaced either by the first parent group
 * fetched from the server (pruned to those ids) or by a "Connection" group holding the first
 * parent controller. Controllers that were already placed are then appended to the new tree as an
 * "Unassigned controllers" subgroup, with ids remapped through fakeIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport
{
    public static class ControllerGroupHelper
    {
        private const string UnassignedControllers = "Unassigned controllers";
        private const string ConnectionControllerGroup = "Connection";

        #region Public

        /// <summary>
        /// Splits the project's mapped controllers into those already found in
        /// OriginalControllerGroup and those that are not. OriginalControllerGroup is then replaced
        /// by a group built from the server, and the already-placed controllers are added to it as
        /// an "Unassigned controllers" subgroup. The method returns without changes if there are no
        /// parents, nothing is unassigned or no replacement group is found.
        /// </summary>
        public static void ActualizeControllerGroup(HmiProjectDto hmiProject, PsClient psClient, SerializableDictionary<CoreObjectType, List<Guid>> parents = null, Dictionary<Guid, Guid> fakeIds = null)
        {
            // When parents is null it is replaced inside the condition by hmiProject.Parents, and
            // the rest of the method uses that map; if both are null the project is left
            // unchanged.
            if (hmiProject == null || psClient == null || (parents = parents ?? hmiProject.Parents) == null)
            {
                return;
            }

            Dictionary<Guid, ItemDto> inGroupControllers = new Dictionary<Guid, ItemDto>();
            List<Guid> unassignedControllers = new List<Guid>();
            // Item1 of each mapping entry is the controller id; a controller found in the current
            // tree goes into inGroupControllers with its DTO, and any other id goes into
            // unassignedControllers.
            foreach (var controllerPair in hmiProject.ControllerMappingTable)
            {
                ControllerDto unassignedController;
                if (IsOriginal(hmiProject.OriginalControllerGroup, controllerPair.Item1, out unassignedController))
                {
                    // Dictionary.Add throws ArgumentException if the mapping table holds the same
                    // Item1 twice and that id is found in the tree.
                    inGroupControllers.Add(controllerPair.Item1, unassignedController);
                }
                else
                {
                    unassignedControllers.Add(controllerPair.Item1);
                }
            }

            // If are there still some unassigned controllers, try to assign them to controller group (from server if possible)
            if (parents.ContainsKey(CoreObjectType.Group) && parents[CoreObjectType.Group].Count > 0 && unassignedControllers.Count > 0)
            {
                // Only the first group id in parents is used, and the server tree below it keeps
                // only controllers whose ids are in unassignedControllers.
                var newControllerGroup = GetControllerGroup(parents[CoreObjectType.Group].First(), unassignedControllers, psClient, fakeIds);

                if (newControllerGroup != null)
                {
                    // The previous tree is dropped here, but the DTOs collected in
                    // inGroupControllers are still referenced and are re-added further down.
                    hmiProject.OriginalControllerGroup = newControllerGroup;
                }
                else
                {
                    // A null group means the server group is missing or holds none of the
                    // unassigned ids, so the project is left as it was.
                    return;
                }
            }
            // Or there is no controller group, create some new and assign unassigned controllers
            else if (parents.ContainsKey(CoreObjectType.Controller) && parents[CoreObjectType.Controller].Count > 0 && unassignedControllers.Count > 0)
            {
                // Groups is initialized because the common step below adds a subgroup to it.
                ControllerGroup connectionGroup = new ControllerGroup
                {
                    Name = ConnectionControllerGroup,
                    Controllers = new List<ControllerDto>(),
                    Groups = new List<ControllerGroup>()
                };

                var app = psClient.GetSingle(CoreObjectType.Controller, parents[CoreObjectType.Controller].First());
                if (app != null)
                {
                    // In this branch the new group holds the parent controller fetched from the
                    // server, not the ids in unassignedControllers.
                    connectionGroup.Controllers.Add(app as ControllerDto);
                    hmiProject.OriginalControllerGroup = connectionGroup;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Reached when every mapped controller is already in the tree, or when the parents
                // map has no non-empty Group or Controller list; nothing is changed.
                return;
            }

            // Herebelow applies common logic for previous cases. Anyway, previous cases may not occurs
            if (inGroupControllers.Count > 0)
            {
                ControllerGroup unassignedControllerGroup = new ControllerGroup
                {
                    Name = UnassignedControllers,
                    Controllers = new List<ControllerDto>()
                };
                foreach (ControllerDto t in inGroupControllers.Values)
                {
                    // These DTOs come from the previous tree and their Id is changed in place; for
                    // example, with fakeIds mapping A to B, a controller with Id A is added with
                    // Id B.
                    if ((t != null) && (fakeIds != null) && fakeIds.ContainsKey(t.Id))
                    {
                        t.Id = fakeIds[t.Id];
                    }

                    unassignedControllerGroup.Controllers.Add(t);
                }

                // Both branches that reach this point set Groups to a new list, so this Add has a
                // list to add to.
                hmiProject.OriginalControllerGroup.Groups.Add(unassignedControllerGroup);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Mirrors a server group recursively, keeping only controllers whose ids are in
        /// assignedList and dropping empty subgroups. For example, group G holds controllers A and
        /// B plus subgroup H holding C. With assignedList {B, C}, the result is G with B and
        /// subgroup H with C. With {A}, H yields null and G holds only A. It returns null when the
        /// group is missing or nothing in its subtree matches.
        /// </summary>
        private static ControllerGroup GetControllerGroup(Guid groupId, List<Guid> assignedList, PsClient psClient, Dictionary<Guid, Guid> fakeIds = null)
        {
            var group = psClient.GetSingle(CoreObjectType.Group, groupId) as GroupDto;
            if (group == null)
            {
                return null;
            }

            var controllerGroup = new ControllerGroup
            {
                Controllers = new List<ControllerDto>(),
                Groups = new List<ControllerGroup>(),
                Name = group.Name
            };
            if (@group.Childs.ContainsKey(CoreObjectType.Controller))
            {
                foreach (Guid childId in @group.Childs[CoreObjectType.Controller])
                {
                    if (assignedList.Contains(childId))
                    {
                        // Each matching child is fetched with its own server call.
                        var controller = psClient.GetSingle(CoreObjectType.Controller, childId) as ControllerDto;
                        // The fakeIds lookup is keyed by the server child id, and the remap runs
                        // only when the fetch returned a ControllerDto.
                        if (controller != null && fakeIds != null && fakeIds.ContainsKey(childId))
                        {
                            controller.Id = fakeIds[childId];
                        }
                        controllerGroup.Controllers.Add(controller);
                    }
                }
            }
            if (@group.Childs.ContainsKey(CoreObjectType.Group))
            {
                foreach (Guid childId in @group.Childs[CoreObjectType.Group])
                {
                    var group1 = GetControllerGroup(childId, assignedList, psClient, fakeIds);

                    if (group1 != null)
                    {
                        controllerGroup.Groups.Add(group1);
                    }
                }
            }

            // A group with neither kept controllers nor kept subgroups yields null, so parents
            // skip it and the top call returns null when nothing matched.
            if (controllerGroup.Controllers.Count > 0 || controllerGroup.Groups.Count > 0)
            {
                return controllerGroup;
            }
            return null;
        }

        /// <summary>
        /// Depth-first search in which a group's own controllers are checked before its subgroups;
        /// the first match is returned through the out parameter, which is null when the id is
        /// found nowhere.
        /// </summary>
        private static bool IsOriginal(ControllerGroup group, Guid controllerId, out ControllerDto unassignedController)
        {
            if (group.Controllers != null && group.Controllers.Any(controller => controller.Id.Equals(controllerId)))
            {
                unassignedController = group.Controllers.First(controller => controller.Id.Equals(controllerId));
                return true;
            }
            if (group.Groups != null)
            {
                foreach (var groupPair in group.Groups)
                {
                    if (IsOriginal(groupPair, controllerId, out unassignedController))
                    {
                        return true;
                    }
                }
            }
            unassignedController = null;
            return false;
        }
        #endregion
    }
}
