using System.Collections;
using System.Collections.Generic;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// A list of descriptions of one section of the configuration table that it belongs to.
    /// </summary>
    public class DescriptionCollection<T> : List<T>, ISubtable
    {
        public DescriptionCollection(ConfigurationTableTerminal parent)
        {
            Parent = parent;
        }

        public IConfigurationTerminal Parent { get; }

        public virtual ConfigurationTablePart Part => ConfigurationTablePart.TerminalPart;

        /// <summary>
        /// The same list seen through a base type of its items.
        /// </summary>
        public IReadOnlyList<T> AsCovariant() => this;

        void ISubtable.Add(object item) => Add((T)item);
    }

    /// <summary>
    /// A read-only view of a description list.
    /// </summary>
    public class DescriptionCollectionReadOnly<T> : IReadOnlyList<T>
    {
        private readonly IReadOnlyList<T> _items;

        public DescriptionCollectionReadOnly(IReadOnlyList<T> items)
        {
            _items = items;
        }

        public T this[int index] => _items[index];

        public int Count => _items.Count;

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IComObjectDescriptionCollection<out T> : IReadOnlyList<T> where T : IComObjectDescription
    {
        T FindComObject(int number);
    }

    public interface IDataLength
    {
        int DataLength { get; }
    }

    /// <summary>
    /// A description collection that a subtable loader fills item by item.
    /// </summary>
    public interface ISubtable
    {
        void Add(object item);
    }

    /// <summary>
    /// Where the items of one subtable lie in the configuration table.
    /// </summary>
    public interface ISubtableStreamHeader
    {
        ushort Version { get; }
        long DataOffset { get; }
        int DataItemsCount { get; }
    }

    public enum SubtableType
    {
        ExtendedErrorDescriptor = 1,
        EcuUnitDescriptor = 2
    }

    /// <summary>
    /// The directory of the subtables of a configuration table. At the subtables offset is the address
    /// of the directory (32 or 16 bits, as the table's addresses); the directory is a 16-bit count and
    /// one entry per subtable: 16-bit id, 16-bit version, data address (32 or 16 bits), 16-bit item count.
    /// </summary>
    public class SubtablesDescriptionSerializer
    {
        public class SubtableDescriptor : ISubtableStreamHeader
        {
            public int Id { get; set; }
            public ushort Version { get; set; }
            public long DataOffset { get; set; }
            public int DataItemsCount { get; set; }
        }

        public List<SubtableDescriptor> Subtables { get; } = new List<SubtableDescriptor>();

        public static SubtablesDescriptionSerializer LoadFromStream(BinaryReader binaryReader, int subtablesOffset, bool areAllAddresses32Bit)
        {
            var result = new SubtablesDescriptionSerializer();
            binaryReader.Position = subtablesOffset;
            binaryReader.Position = areAllAddresses32Bit ? binaryReader.ReadUInt32() : binaryReader.ReadUInt16();
            int count = binaryReader.ReadUInt16();
            for (var i = 0; i < count; i++)
            {
                result.Subtables.Add(new SubtableDescriptor
                {
                    Id = binaryReader.ReadUInt16(),
                    Version = binaryReader.ReadUInt16(),
                    DataOffset = areAllAddresses32Bit ? binaryReader.ReadUInt32() : binaryReader.ReadUInt16(),
                    DataItemsCount = binaryReader.ReadUInt16()
                });
            }
            return result;
        }
    }
}
