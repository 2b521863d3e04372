/*
 * Describes the controller's values. Each value can have a state index, which adds one state byte,
 * and lists of bit names and bit-name prefixes. The collection adds up data and state lengths over
 * its values, keeps refresh periods by category, and filters by category into new collections that
 * share those periods. The read-only wrapper forwards each query to the collection it was built on
 * and wraps filtered results again, handing out only interfaces.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    public interface IValueDescription : IComObjectDescription
    {
        ValueCategory Category { get; }
        int? StateIndex { get; }
        int? StateIndexInCategory { get; }
        bool HasState { get; }

        /// <summary>
        /// One state byte for a value that has a state, none otherwise.
        /// </summary>
        int StateLength { get; }
        IList<IName> BitNames { get; }
        IList<IName> BitPrefixNames { get; }

        /// <summary>
        /// True when the bit names come from the table, false when they were made from the value name.
        /// </summary>
        bool IsExplicitBitNameList { get; }
    }

    public class ValueDescription : ComObjectDescription, IValueDescription
    {
        /// <summary>
        /// Both lists start empty instead of null, so BitNames and BitPrefixNames can be enumerated
        /// before the setters run.
        /// </summary>
        private IList<IName> _bitNames = new List<IName>();
        private IList<IName> _bitPrefixNames = new List<IName>();

        public override CommunicationObjectType ObjectType => CommunicationObjectType.Value;

        public ValueCategory Category { get; set; }
        public int? StateIndex { get; set; }
        public int? StateIndexInCategory { get; set; }
        public bool HasState => StateIndex != null;
        /// <summary>
        /// For example, three values of which two have a StateIndex give the collection a
        /// StateLength of 2.
        /// </summary>
        public int StateLength => HasState ? 1 : 0;
        public IList<IName> BitNames => _bitNames;
        public IList<IName> BitPrefixNames => _bitPrefixNames;
        public bool IsExplicitBitNameList { get; private set; }

        public void SetBitNames(NameDescriptionCollection bitNames, bool isExplicitBitNameList)
        {
            // The given collection is stored itself, not copied, so later changes to it show
            // through BitNames.
            _bitNames = bitNames;
            IsExplicitBitNameList = isExplicitBitNameList;
        }

        /// <summary>
        /// Null means the table has no prefixes for the bits of this value.
        /// </summary>
        public void SetBitPrefixNames(NameDescriptionCollection bitPrefixNames)
        {
            // The cast gives both operands of ?? the same type. A null argument becomes a new
            // empty list, so BitPrefixNames is not null after this call.
            _bitPrefixNames = (IList<IName>)bitPrefixNames ?? new List<IName>();
        }
    }

    public class ValueDescriptionCollection : DescriptionCollection<ValueDescription>, IDataLength
    {
        /// <summary>
        /// Empty until SetPeriods runs, so every category reads a period of 0 until then.
        /// </summary>
        private int[] _periods = new int[0];

        public ValueDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }

        public ValueDescriptionCollection(ConfigurationTableTerminal cfgTab, IEnumerable<ValueDescription> list) : base(cfgTab)
        {
            AddRange(list);
        }

        /// <summary>
        /// Each value's own DataLength is added up again on every read; an empty collection gives
        /// 0.
        /// </summary>
        public int DataLength => this.Sum(item => item.DataLength);
        public int StateLength => this.Sum(item => item.StateLength);

        /// <summary>
        /// Refresh periods of the first three value categories, in category order.
        /// </summary>
        public void SetPeriods(int[] periods)
        {
            // The array is kept by reference, and collections made by GetValuesByCategories share
            // it.
            _periods = periods;
        }

        public int GetPeriodByCategory(ValueCategory category)
        {
            // A category past the end of the array gives 0. For example, with three periods, the
            // category whose number is 3 gets 0.
            return (int)category < _periods.Length ? _periods[(int)category] : 0;
        }

        /// <summary>
        /// The value with this communication object number; null when there is none.
        /// </summary>
        public ValueDescription FindComObject(int number) => this.FirstOrDefault(item => item.Number == number);

        /// <summary>
        /// Keeps the list order and the same ValueDescription objects, not copies. Categories that
        /// match nothing give an empty collection.
        /// </summary>
        public ValueDescriptionCollection GetValuesByCategories(ValueCategory[] categories)
        {
            var result = new ValueDescriptionCollection((ConfigurationTableTerminal)Parent, this.Where(item => categories.Contains(item.Category)));
            result.SetPeriods(_periods);
            return result;
        }
    }

    public class ValueDescriptionCollectionReadOnly : DescriptionCollectionReadOnly<IValueDescription>, IValueDescriptionCollection, IDataLength
    {
        private readonly ValueDescriptionCollection _baseList;

        public ValueDescriptionCollectionReadOnly(ValueDescriptionCollection baseList) : base(baseList.AsCovariant())
        {
            _baseList = baseList;
        }

        /// <summary>
        /// Forwarded, so changes to the base list show up in these lengths.
        /// </summary>
        public int DataLength => _baseList.DataLength;
        public int StateLength => _baseList.StateLength;

        /// <summary>
        /// Scans the base list in order and returns the first value with that number, so a
        /// duplicate number finds only the earliest value.
        /// </summary>
        public IValueDescription FindComObject(int number) => _baseList.FindComObject(number);

        public IValueDescriptionCollection GetValuesByCategory(ValueCategory category) => GetValuesByCategories(new[] { category });

        /// <summary>
        /// The filter runs at call time over the base list, so values added to it later do not
        /// appear in the returned collection.
        /// </summary>
        public IValueDescriptionCollection GetValuesByCategories(params ValueCategory[] categories) =>
            new ValueDescriptionCollectionReadOnly(_baseList.GetValuesByCategories(categories));

        public int GetPeriodByCategory(ValueCategory category) => _baseList.GetPeriodByCategory(category);
    }
}
