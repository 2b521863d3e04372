/*
 * Describes the commands a controller accepts. Each command carries a number, an access level with
 * a latch, a visibility flag and an optional link to a statistic value. The statistic link is
 * stored as a lookup delegate plus a communication object number, and it is resolved only when
 * read. This lets the link be set while loading, before the values it points to exist. The
 * collection finds commands by number.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Controller.Configuration
{
    public interface ICommandDescription : IName, IAccessRequired
    {
        int Number { get; }
        int SelectedLatch { get; }
        bool IsVisible { get; }

        /// <summary>
        /// Whether the command sets a statistic value; null when the table does not say.
        /// </summary>
        bool? IsStatistic { get; }

        IValueDescription StatisticValue { get; }
    }

    public interface ICommandDescriptionCollection : IEnumerable<ICommandDescription>
    {
        ICommandDescription FindCommand(int number);
    }

    public class CommandDescription : ICommandDescription
    {
        private readonly AccessDescription _access = new AccessDescription();
        private GetRealComObjectDelegate _findValueByComObjNumber;
        private int _statisticValueNumber;

        public int Number { get; set; }
        public IName NameDescription { get; set; }
        public bool IsVisible { get; set; } = true;
        public int AccessLevel => _access.AccessLevel;
        public int SelectedLatch => _access.SelectedLatch;
        public string Name => NameDescription?.Name;
        public IList<string> NameCollection => NameDescription?.NameCollection;

        /// <summary>
        /// Null until SetStatisticValue has supplied a lookup. After that it is true only when the
        /// lookup finds a value description for the stored number. For example, number 12 with no
        /// value 12 in the configuration gives false.
        /// </summary>
        public bool? IsStatistic => _findValueByComObjNumber == null ? (bool?)null : StatisticValue != null;

        /// <summary>
        /// Resolved again on every read, so the result follows the configuration the delegate
        /// reaches at that moment. A found object that is not an IValueDescription also gives null.
        /// </summary>
        public IValueDescription StatisticValue => _findValueByComObjNumber?.Invoke(_statisticValueNumber) as IValueDescription;

        public void SetAccess(int accessLevel)
        {
            _access.AccessLevel = accessLevel;
            // Setting a new level always clears the latch back to 0, so a latch chosen earlier
            // does not carry over to the new level.
            _access.SelectedLatch = 0;
        }

        /// <summary>
        /// The value (by communication object number) that the command sets.
        /// </summary>
        public void SetStatisticValue(GetRealComObjectDelegate findValueByComObjNumber, int comObjNumber)
        {
            _findValueByComObjNumber = findValueByComObjNumber;
            _statisticValueNumber = comObjNumber;
        }
    }

    public class CommandDescriptionCollection : DescriptionCollection<CommandDescription>, ICommandDescriptionCollection
    {
        public CommandDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }

        /// <summary>
        /// List&lt;T&gt;.Find returns the first match, or null when no command has that number.
        /// With duplicate numbers, the earlier item wins.
        /// </summary>
        public ICommandDescription FindCommand(int number) => Find(item => item.Number == number);

        /// <summary>
        /// Needed because the base List enumerates CommandDescription. The cast reuses that
        /// enumerator for the covariant interface.
        /// </summary>
        IEnumerator<ICommandDescription> IEnumerable<ICommandDescription>.GetEnumerator() => ((IEnumerable<CommandDescription>)this).GetEnumerator();
    }
}
