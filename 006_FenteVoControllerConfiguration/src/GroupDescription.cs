/*
 * Describes the groups the terminal shows. Each item points to a communication object by its index
 * and can be hidden by a flag or by a visibility condition, and each group can hide the items of a
 * whole object type in the same two ways. Conditions are found through the configuration's first
 * visibility table and evaluated on every read, so hidden states follow current values instead of
 * being fixed at load. Sub-groups are kept apart from the group's own items, and the collection
 * numbers groups by their position as they are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Controller.Configuration
{
    public interface IGroupItemDescription
    {
        IComObjectDescription ComObject { get; }
        bool IsHidden { get; }
    }

    public interface ISubGroupDescription : IName, IEnumerable<IGroupItemDescription>
    {
        int SubGroupContentsIdentification { get; }
        Guid SubGroupIdentification { get; }
    }

    public interface IGroupDescription : IName, IEnumerable<IGroupItemDescription>
    {
        int ContentsIdentification { get; }
        Guid GroupIdentification { get; }
        bool IsSealedGroup { get; }
        bool IsInvisibleExternal { get; }
        IEnumerable<ISubGroupDescription> SubGroups { get; }
        bool IsHiddenByType(CommunicationObjectType objectType);
    }

    public interface IGroupDescriptionCollection : IEnumerable<IGroupDescription>
    {
    }

    /// <summary>
    /// One item of a group: a value or setpoint, found by its index once the table is loaded.
    /// </summary>
    public class GroupItemDescription : IGroupItemDescription
    {
        /// <summary>
        /// Null until SetComObject runs, so ComObject gives null for an item that is not yet
        /// linked.
        /// </summary>
        private ComObjectDescriptionProxy _comObject;

        private bool _isHidden;

        public int Mask { get; set; }

        /// <summary>
        /// Hidden by the table, or while its visibility condition holds.
        /// </summary>
        public bool IsHidden
        {
            // Either source hides the item. A null HideCondition, a condition index beyond the
            // table's conditions, or a missing visibility table all give null, which counts as
            // visible. For example, a false flag and a condition that evaluates true make the item
            // hidden.
            get => _isHidden || HideCondition?.Condition?.Evaluate() == true;
            set => _isHidden = value;
        }

        /// <summary>
        /// The visibility condition that hides the item (IL-3); null when there is none.
        /// </summary>
        public ConditionDescriptionProxy HideCondition { get; private set; }

        public IComObjectDescription ComObject => _comObject?.ComObject;

        /// <summary>
        /// Replaces any earlier link, and the item reaches its object only through this proxy.
        /// </summary>
        public void SetComObject(GetRealComObjectDelegate findComObjectByIndex, int index)
        {
            _comObject = new ComObjectDescriptionProxy(findComObjectByIndex, index);
        }

        public void SetCondition(ConfigurationTableTerminal configuration, int conditionIndex)
        {
            HideCondition = new ConditionDescriptionProxy(configuration, conditionIndex);
        }
    }

    public class SubGroupDescription : List<GroupItemDescription>, ISubGroupDescription
    {
        public SubGroupDescription(ConfigurationTableTerminal parent)
        {
            Parent = parent;
        }

        public ConfigurationTableTerminal Parent { get; }
        public IName NameDescription { get; set; }
        public int SubGroupContentsIdentification { get; set; }
        public Guid SubGroupIdentification { get; set; }
        public string Name => NameDescription?.Name;
        public IList<string> NameCollection => NameDescription?.NameCollection;

        /// <summary>
        /// List&lt;GroupItemDescription&gt; enumerates the concrete type; this member reuses that
        /// enumerator, which IEnumerator covariance lets stand as
        /// IEnumerator&lt;IGroupItemDescription&gt;.
        /// </summary>
        IEnumerator<IGroupItemDescription> IEnumerable<IGroupItemDescription>.GetEnumerator() => ((IEnumerable<GroupItemDescription>)this).GetEnumerator();
    }

    /// <summary>
    /// A group of values and setpoints as the terminal shows it.
    /// </summary>
    public class GroupDescription : List<GroupItemDescription>, IGroupDescription
    {
        /// <summary>
        /// An explicit flag for each object type; a type with no entry counts as not hidden.
        /// </summary>
        private readonly Dictionary<CommunicationObjectType, bool> _hiddenByType = new Dictionary<CommunicationObjectType, bool>();
        private readonly Dictionary<CommunicationObjectType, ConditionDescriptionProxy> _hiddenByCondition = new Dictionary<CommunicationObjectType, ConditionDescriptionProxy>();
        private readonly List<SubGroupDescription> _subGroups = new List<SubGroupDescription>();

        public int Mask { get; set; }
        public bool IsInvisibleExternal { get; set; }
        public bool IsInvisibleInternal { get; set; }
        public int ContentsIdentification { get; set; }
        public Guid GroupIdentification { get; set; }
        public IName NameDescription { get; set; }
        public bool IsSealedGroup { get; set; }
        public bool IsFastAccess { get; set; }
        public string Name => NameDescription?.Name;
        public IList<string> NameCollection => NameDescription?.NameCollection;
        public IEnumerable<ISubGroupDescription> SubGroups => _subGroups;

        public void SetHiddenByType(CommunicationObjectType objectType, bool isHidden)
        {
            _hiddenByType[objectType] = isHidden;
        }

        /// <summary>
        /// Items of the type are hidden while the visibility condition holds (IL-3).
        /// </summary>
        public void SetHiddenByType(CommunicationObjectType objectType, ConditionDescriptionProxy condition)
        {
            _hiddenByCondition[objectType] = condition;
        }

        /// <summary>
        /// A type is hidden when its flag is true or its condition currently evaluates true; a type
        /// found in neither dictionary is visible.
        /// </summary>
        public bool IsHiddenByType(CommunicationObjectType objectType) =>
            (_hiddenByType.TryGetValue(objectType, out var isHidden) && isHidden) || GetHiddenCondition(objectType)?.Condition?.Evaluate() == true;

        public ConditionDescriptionProxy GetHiddenCondition(CommunicationObjectType objectType) =>
            _hiddenByCondition.TryGetValue(objectType, out var condition) ? condition : null;

        /// <summary>
        /// Each call makes a new random identification, so sub-group identifications differ between
        /// loads, unlike the position-based ones of groups. A sub-group added twice appears twice
        /// and gets a new identification each time.
        /// </summary>
        public void AddSubGroup(SubGroupDescription subGroup)
        {
            subGroup.SubGroupIdentification = Guid.NewGuid();
            _subGroups.Add(subGroup);
        }

        IEnumerator<IGroupItemDescription> IEnumerable<IGroupItemDescription>.GetEnumerator() => ((IEnumerable<GroupItemDescription>)this).GetEnumerator();
    }

    public class GroupDescriptionCollection : DescriptionCollection<GroupDescription>, IGroupDescriptionCollection
    {
        public GroupDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }

        /// <summary>
        /// The group is identified by its position in the table.
        /// </summary>
        public new void Add(GroupDescription group)
        {
            // The count before adding becomes the first field: the third group added sees Count 2
            // and gets a Guid whose first field is 2 and whose other bytes are zero. This is a
            // hiding member, so it runs only when the call is made through
            // GroupDescriptionCollection; calls through the base type or an interface skip the
            // numbering.
            group.GroupIdentification = new Guid(Count, 0, 0, new byte[8]);
            base.Add(group);
        }

        IEnumerator<IGroupDescription> IEnumerable<IGroupDescription>.GetEnumerator() => ((IEnumerable<GroupDescription>)this).GetEnumerator();
    }
}
