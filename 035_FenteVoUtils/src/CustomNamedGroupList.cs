using System.Collections.Generic;

namespace FenteVo.Utils
{
    /// <summary>
    /// Items that share one group name.
    /// </summary>
    public class CustomNamedGroup<TItem> : List<TItem> where TItem : ICustomNamedGroupItem
    {
        public CustomNamedGroup(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; private set; }
    }

    /// <summary>
    /// A list of named groups; CreateNamedGroupList fills this list with one group per distinct
    /// group name, in the order the names first occur, and returns it.
    /// </summary>
    public abstract class CustomNamedGroupList<TGroup, TItem> : List<TGroup>
        where TGroup : CustomNamedGroup<TItem>
        where TItem : ICustomNamedGroupItem
    {
        protected abstract TGroup CreateGroup(string groupName);

        public CustomNamedGroupList<TGroup, TItem> CreateNamedGroupList(IEnumerable<TItem> items)
        {
            foreach (TItem item in items)
            {
                TGroup group = GetGroupByGroupName(item.GroupName);
                if (group == null)
                {
                    group = CreateGroup(item.GroupName);
                    Add(group);
                }
                group.Add(item);
            }

            return this;
        }

        public TGroup GetGroupByGroupName(string groupName)
        {
            return Find(group => group.GroupName == groupName);
        }
    }
}
