/*
 * Collects, once and only in the constructor, which communication objects and which groups a group
 * description collection marks as hidden. It walks each group, then the group's items, then its
 * sub-groups' items. Hidden items go into a value set or a parameter set by object type. A group's
 * own identifier goes into a setpoint set or a value set per its hidden-by-type flags. The
 * properties return new lists built from these sets on each read, so callers cannot change the
 * sets through them. Equality compares all four sets regardless of order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;
using JetBrains.Annotations;
using CommunicationObjectType = FenteVo.Controller.Configuration.CommunicationObjectType;

namespace FenteVo.Communication.ConnectionManager.Visibility
{
    /// <summary>
    /// Hidden object and groups for device.
    /// </summary>
    internal class GroupsVisibilityInfo
    {
        /// <summary>
        /// Hidden values.
        /// </summary>
        private readonly HashSet<CommunicationObject> _hiddenValues =
            new HashSet<CommunicationObject>();

        /// <summary>
        /// Hidden parameters.
        /// </summary>
        private readonly HashSet<CommunicationObject> _hiddenParameters =
            new HashSet<CommunicationObject>();

        /// <summary>
        /// Hidden groups for setpoints.
        /// </summary>
        private readonly HashSet<Guid> _hiddenGroupsForSetpoints =
            new HashSet<Guid>();

        /// <summary>
        /// Hidden group for values.
        /// </summary>
        private readonly HashSet<Guid> _hiddenGroupsForValues =
            new HashSet<Guid>();

        /// <summary>
        /// A null collection is accepted and yields an instance with all four sets empty.
        /// </summary>
        public GroupsVisibilityInfo(
            [CanBeNull]Controller.Configuration.IGroupDescriptionCollection groupDescriptionCollection)
        {
            // This is the only call that fills the sets; nothing changes them after construction.
            AddGroupCollection(groupDescriptionCollection);
        }

        /// <summary>
        /// Hidden values.
        /// </summary>
        public List<CommunicationObject> HiddenValues =>
            _hiddenValues.ToList();

        /// <summary>
        /// Hidden parameters.
        /// </summary>
        public List<CommunicationObject> HiddenParameters =>
            _hiddenParameters.ToList();

        /// <summary>
        /// Hidden groups for setpoints.
        /// </summary>
        public List<Guid> HiddenGroupsForSetpoints =>
            _hiddenGroupsForSetpoints.ToList();

        /// <summary>
        /// Hidden groups for values.
        /// </summary>
        public List<Guid> HiddenGroupsForValues =>
            _hiddenGroupsForValues.ToList();

        /// <summary>
        /// Adds group collection.
        /// </summary>
        /// <param name="groupDescriptionCollection">Group description collection.</param>
        private void AddGroupCollection([CanBeNull]Controller.Configuration.IGroupDescriptionCollection
            groupDescriptionCollection)
        {
            // Returning here leaves every set empty, so such an instance equals any other built
            // from groups with nothing hidden.
            if (groupDescriptionCollection == null)
            {
                return;
            }

            foreach (var groupDescription in groupDescriptionCollection)
            {
                AddGroup(groupDescription);
            }
        }

        /// <summary>
        /// Adds group.
        /// </summary>
        /// <param name="groupDescription">Group description.</param>
        private void AddGroup([CanBeNull]Controller.Configuration.IGroupDescription groupDescription)
        {
            if (groupDescription == null)
            {
                return;
            }

            // One group may be hidden for both types, in which case its identifier lands in both
            // sets; a repeated identifier is stored once since HashSet.Add ignores duplicates.
            if (groupDescription.IsHiddenByType(CommunicationObjectType.Setpoint))
            {
                _hiddenGroupsForSetpoints.Add(groupDescription.GroupIdentification);
            }
            if (groupDescription.IsHiddenByType(CommunicationObjectType.Value))
            {
                _hiddenGroupsForValues.Add(groupDescription.GroupIdentification);
            }

            // A group's items are recorded whether or not the group itself is hidden by type.
            foreach (var item in groupDescription)
            {
                AddGroupItem(item);
            }

            // A null SubGroups ends the walk after the group's own items have been added.
            if ((groupDescription.SubGroups == null))
            {
                return;
            }

            // For sub-groups only their items are read; no hidden-by-type flag of a sub-group is
            // checked and no deeper nesting is walked.
            foreach (var subGroup in groupDescription.SubGroups)
            {
                AddSubGroup(subGroup);
            }
        }

        /// <summary>
        /// Adds sub group.
        /// </summary>
        /// <param name="subGroup">Sub group.</param>
        private void AddSubGroup([CanBeNull]Controller.Configuration.ISubGroupDescription subGroup)
        {
            if (subGroup == null)
            {
                return;
            }

            foreach (var item in subGroup)
            {
                AddGroupItem(item);
            }
        }

        /// <summary>
        /// Adds group item.
        /// </summary>
        /// <param name="item">Item.</param>
        private void AddGroupItem([CanBeNull]Controller.Configuration.IGroupItemDescription item)
        {
            if (item == null)
            {
                return;
            }

            // Items that are not hidden leave no trace; hidden ones are sorted by the type of
            // their communication object.
            if (item.IsHidden)
            {
                switch (item.ComObject.ObjectType)
                {
                    case CommunicationObjectType.Value:
                        _hiddenValues.Add(item.ComObject.Number);
                        break;

                    case CommunicationObjectType.Setpoint:
                        _hiddenParameters.Add(item.ComObject.Number);
                        break;

                    default:
                        // A hidden item of any type other than Value or Setpoint throws out of the
                        // constructor, so no instance is created for that collection.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <inheritdoc />
        public override bool Equals(object other) =>
            Equals(other as GroupsVisibilityInfo);

        /// <summary>
        /// Returns true if equal.
        /// </summary>
        /// <param name="other">Other instance.</param>
        public bool Equals(GroupsVisibilityInfo other)
        {
            // A null argument, including a failed cast from the object overload, counts as
            // unequal.
            if (other == null)
            {
                return false;
            }

            // SetEquals ignores order, so two instances built from the same groups listed in a
            // different order compare equal; the && chain stops at the first differing set.
            return _hiddenValues.SetEquals(other._hiddenValues) &&
                _hiddenParameters.SetEquals(other._hiddenParameters) &&
                _hiddenGroupsForSetpoints.SetEquals(other._hiddenGroupsForSetpoints) &&
                _hiddenGroupsForValues.SetEquals(other._hiddenGroupsForValues);
        }

        /// <inheritdoc />
        public override int GetHashCode() => 0;
    }
}
