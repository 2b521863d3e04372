/*
 * Describes the columns of the history records. Each column refers to a value by its index through
 * a proxy, and the collection adds the record's time stamp type and the length of one record's
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// One column of the history records: the value recorded in it.
    /// </summary>
    public interface IHistoryItemDescription
    {
        int DataIndex { get; }
        IName NameDescription { get; }
        IComObjectDescription ComObject { get; }
    }

    public interface IHistoryDescriptionCollection : IEnumerable<IHistoryItemDescription>, IDataLength
    {
        TimeStampType TimeStampType { get; }
    }

    public class HistoryDescriptionItem : IHistoryItemDescription
    {
        private ComObjectDescriptionProxy _comObject;

        public int DataIndex { get; set; }
        public IName NameDescription { get; set; }
        public IComObjectDescription ComObject => _comObject?.ComObject;

        /// <summary>
        /// Replaces any earlier link; ComObject stays null until this method is called.
        /// </summary>
        public void SetComObject(GetRealComObjectDelegate findValueByIndex, int valueIndex)
        {
            _comObject = new ComObjectDescriptionProxy(findValueByIndex, valueIndex);
        }
    }

    /// <summary>
    /// DataLength is worked out on every read by adding up the lengths of the columns' objects, and
    /// a column with no resolved object adds nothing. For example, columns of 2 and 4 bytes plus
    /// one unlinked column give 6.
    /// </summary>
    public class HistoryDescriptionCollection : DescriptionCollection<HistoryDescriptionItem>, IHistoryDescriptionCollection
    {
        public HistoryDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }

        public TimeStampType TimeStampType { get; set; }

        /// <summary>
        /// Bytes of one record's data: the columns follow each other.
        /// </summary>
        public int DataLength => ((IEnumerable<HistoryDescriptionItem>)this).Sum(item => item.ComObject?.DataLength ?? 0);

        IEnumerator<IHistoryItemDescription> IEnumerable<IHistoryItemDescription>.GetEnumerator() => ((IEnumerable<HistoryDescriptionItem>)this).GetEnumerator();
    }
}
