using System.Collections.Generic;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// A name of the configuration in every language of the table.
    /// </summary>
    public interface IName
    {
        /// <summary>
        /// The name in the selected language.
        /// </summary>
        string Name { get; }

        IList<string> NameCollection { get; }
    }

    public interface INameDescriptionCollection : IList<IName>
    {
    }

    /// <summary>
    /// Name collections of the table by category. An unknown category gives null.
    /// </summary>
    public interface IAllNamesCategories : IEnumerable<KeyValuePair<NamesCategory, INameDescriptionCollection>>
    {
        INameDescriptionCollection this[NamesCategory category] { get; set; }

        void Add(NamesCategory category, INameDescriptionCollection names);

        void Clear();

        IEnumerable<IName> GetAllNames();
    }

    /// <summary>
    /// Indexes into the fixed names of the table (category FixedNames).
    /// </summary>
    public enum FixedName
    {
        Common,
        Alarm,
        Ecu
    }
}
