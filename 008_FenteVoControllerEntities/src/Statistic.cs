/*
 * Builds the list of statistic entries that a terminal configuration offers, each pairing a
 * command description with a value description. The constructor takes one of two paths. If any
 * command description leaves IsStatistic unset, it probes a fixed set of command numbers and
 * communication objects. Otherwise it takes every command flagged as a statistic, together with
 * that command's own StatisticValue. Items is filled once during construction. TryAddStatisticItem
 * depends on _configuration being assigned first.
 */
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Controller.Entities
{
    public class Statistic
    {
        private readonly IConfigurationTerminal _configuration;
        public Statistic(IConfigurationTerminal configuration)
        {
            _configuration = configuration;
            Items = new List<StatisticItem>();
            // One command without an IsStatistic value is enough to choose the fixed list. With no
            // commands at all, Any is false, so the else branch runs and adds nothing.
            if (configuration.CommandsDescription.Any(commandDescription => !commandDescription.IsStatistic.HasValue))
            {
                // Each pair is tried on its own, so a missing command or value drops only that
                // entry. The order of these calls becomes the order of Items.
                TryAddStatisticItem((int)CommandNumber.SetKWHours, CommunicationObject.KWHours);
                TryAddStatisticItem((int)CommandNumber.SetKWHours1, CommunicationObject.KWhours1);
                TryAddStatisticItem((int)CommandNumber.SetKWHours2, CommunicationObject.KWhours2);
                TryAddStatisticItem((int)CommandNumber.SetKWHours3, CommunicationObject.KWhours3);
                TryAddStatisticItem((int)CommandNumber.SetKvarHours, CommunicationObject.KvarHours);
                TryAddStatisticItem((int)CommandNumber.SetNumStarts, CommunicationObject.NumStarts);
                TryAddStatisticItem((int)CommandNumber.SetRunHours, CommunicationObject.RunHours);
                TryAddStatisticItem((int)CommandNumber.SetRunHours2, CommunicationObject.RunHours2);
                TryAddStatisticItem((int)CommandNumber.SetRunHours3, CommunicationObject.RunHours3);
                TryAddStatisticItem((int)CommandNumber.SetRunHours4, CommunicationObject.RunHours4);
                TryAddStatisticItem((int)CommandNumber.SetRunHours5, CommunicationObject.RunHours5);
                TryAddStatisticItem((int)CommandNumber.SetRunHours6, CommunicationObject.RunHours6);
                TryAddStatisticItem((int)CommandNumber.SetFuelCounter, CommunicationObject.FuelCounter);
                TryAddStatisticItem((int)CommandNumber.SetOilCounter, CommunicationObject.OilCounter);
                TryAddStatisticItem((int)CommandNumber.SetIntegralBin0, CommunicationObject.IntegralBin0);
                TryAddStatisticItem((int)CommandNumber.SetIntegralBin1, CommunicationObject.IntegralBin1);
                TryAddStatisticItem((int)CommandNumber.SetIntegralBin2, CommunicationObject.IntegralBin2);
                TryAddStatisticItem((int)CommandNumber.SetIntegralBin3, CommunicationObject.IntegralBin3);
                TryAddStatisticItem((int)CommandNumber.SetEmergencyStopCounter, CommunicationObject.EmStopCnt);
                TryAddStatisticItem((int)CommandNumber.SetShutDownCounter, CommunicationObject.ShutDownCnt);
                TryAddStatisticItem((int)CommandNumber.SetFuelManRefTot, CommunicationObject.FuelManRefTot);
                TryAddStatisticItem((int)CommandNumber.FuelAutRefTot, CommunicationObject.FuelAutRefTot);
                TryAddStatisticItem((int)CommandNumber.FuelConTot, CommunicationObject.FuelConTot);
                TryAddStatisticItem((int)CommandNumber.MainsKwhE, CommunicationObject.MainsKwhE);
                TryAddStatisticItem((int)CommandNumber.MainsKvarhE, CommunicationObject.MainsKvarhE);
                TryAddStatisticItem((int)CommandNumber.SetServiceTime, CommunicationObject.ServiceTime);
                TryAddStatisticItem((int)CommandNumber.SetTotalIn, CommunicationObject.TotalIn);
                TryAddStatisticItem((int)CommandNumber.SetTotalOut, CommunicationObject.TotalOut);
                TryAddStatisticItem((int)CommandNumber.SetNumOfCycles, CommunicationObject.NumOfCycles);
            }

            else
            {
                // Only true is taken. Null cannot reach this test, because this branch runs only
                // when every flag has a value.
                foreach (var item in configuration.CommandsDescription)
                    if (item.IsStatistic == true)
                    {
                        // The value comes from the command itself, not from a lookup in
                        // ValuesDescription.
                        Items.Add(new StatisticItem(item, item.StatisticValue));
                    }
            }

        }
        /// <summary>
        /// The setter is private, but callers still get the live List and can add or remove
        /// entries.
        /// </summary>
        public List<StatisticItem> Items { get; private set; }



        /// <summary>
        /// Looks up the command by number and the value by the enum's integer code. It returns
        /// false without adding anything if either lookup is null, and true after appending one
        /// item.
        /// </summary>
        private bool TryAddStatisticItem(int commandNumber, CommunicationObject communicationObject)
        {

            var command = _configuration.CommandsDescription.FindCommand(commandNumber);
            var value = _configuration.ValuesDescription.FindComObject((int)communicationObject);

            if (command == null || value == null)
                return false;

            Items.Add(new StatisticItem(command, value));
            return true;
        }
    }


    /// <summary>
    /// Pairing of a command with a value. The constructor stores both arguments without checking
    /// them.
    /// </summary>
    public class StatisticItem
    {
        public StatisticItem(ICommandDescription command, IValueDescription value)
        {
            Command = command;
            Value = value;
        }

        public ICommandDescription Command { get; private set; }
        public IValueDescription Value { get; private set; }
    }
}
