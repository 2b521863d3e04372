using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    public class ControllerEntitiesTests
    {
        private static NameDescriptionCollection Names(params string[] names)
        {
            var collection = new NameDescriptionCollection();
            collection.AddRange(names.Select(name => new NameDescription(new List<string> { name }, null)));
            return collection;
        }

        [Fact]
        public void AlarmListIsDecodedThroughTheConfigurationNames()
        {
            var configuration = new ConfigurationTableTerminal
            {
                ConfigurationVersion = new ConfigurationVersion(1, null, 0, ControllerType.RmInternet),
                AllNamesCategories = new AllNamesCategories
                {
                    [NamesCategory.CommonNames] = Names("Low oil", "Overspeed"),
                    [NamesCategory.HistoryPrefixNames] = Names("", "Wrn", "Sd"),
                }
            };
            var data = Enumerable.Repeat((byte)0xFF, 32).ToArray();
            BitConverter.GetBytes((ushort)(1 | (1 << 11) | (2 << 13))).CopyTo(data, 0);   // Overspeed, active, not confirmed, Sd
            BitConverter.GetBytes((ushort)(0 | (1 << 12) | (1 << 13))).CopyTo(data, 2);   // Low oil, confirmed, Wrn

            var alarmList = new AlarmList(configuration);
            alarmList.Load(data);

            Assert.Equal(2, alarmList.Records.Count);
            var first = alarmList.Records[0];
            Assert.Equal("Overspeed", first.Reason.Name);
            Assert.Equal("Sd", first.Prefix.Name);
            Assert.True(first.IsActive);
            Assert.False(first.IsConfirmed);
            Assert.Equal("Low oil", alarmList.Records[1].Reason.Name);
            Assert.True(alarmList.Records[1].IsConfirmed);
        }

        [Fact]
        public void LedsAndBreakerStatesComeFromStatusBits()
        {
            // IGS layout: bit n of the word blinks LED n, bit n + 16 lights it.
            var leds = new LEDs(ControllerType.IGS, null);
            leds.Load(new MemoryStream(BitConverter.GetBytes((1u << 0) | (1u << 17))));
            Assert.Equal(600u, leds.LEDCollection.LEDList[0].State.IntervalOn);
            Assert.Equal(1000u, leds.LEDCollection.LEDList[1].State.IntervalOn);
            Assert.Equal(0u, leds.LEDCollection.LEDList[2].State.IntervalOn);

            var status = StatusDW.Load((1u << 7) | (1u << 12) | (1u << 13));
            Assert.True(status.IsGeneratorRunning);
            Assert.True(status.IsGcbUsed);
            Assert.True(status.IsGcbClosed);
            Assert.False(status.IsMcbClosed);

            var state = ControllerState.Load((1u << 4) | (1u << 6));
            Assert.True(state.IsAlarmActive);
            Assert.True(state.IsHornActive);
            Assert.Equal((1u << 4) | (1u << 6), state.Save());
        }
    }
}
