/*
 * Per-connection settings whose unset values fall back first to the attached global settings, then
 * to DefaultConnectionSettings. Every data member is nullable or a dictionary, so null means "not
 * set here". GetValue resolves a single value through this chain, and the Merged timeout
 * properties resolve each TimeoutMode separately. Clone produces a copy with every interface
 * property already resolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using FenteVo.Communication.Core;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Cooperation;

namespace FenteVo.Communication.ConnectionManager.Settings
{
    [DataContract]
    public class ConnectionSettings : IConnectionSettings
    {
        [DataMember]
        public TimeSpan? KeepOpenInterval { get; set; }

        [DataMember]
        public TimeSpan? ConfigurationAndStatesRefreshInterval { get; set; }

        [DataMember]
        public TimeSpan? ValuesIRefreshInterval { get; set; }

        [DataMember]
        public TimeSpan? ValuesIIRefreshInterval { get; set; }

        [DataMember]
        public TimeSpan? ValuesIIIRefreshInterval { get; set; }

        [DataMember]
        public TimeSpan? VisibilityRefreshInterval { get; set; }

        [DataMember]
        public bool? IsValuesBuffered { get; set; }

        [DataMember]
        public bool? IsValuesOTBuffered { get; set; }

        [DataMember]
        public bool? IsParametersBuffered { get; set; }

        [DataMember]
        public bool? IsConfigurationEnabled { get; set; }

        [DataMember]
        public bool? IsHistoryEnabled { get; set; }

        [DataMember]
        public bool? IsTimeUpdateIncludedInCallbacks { get; set; }

        [DataMember]
        public TimeSpan? UserManagementRefreshInterval { get; set; }

        [DataMember]
        public Dictionary<TimeoutMode, TimeSpan> EthernetTimeouts { get; set; }

        [DataMember]
        public Dictionary<TimeoutMode, TimeSpan> HidTimeouts { get; set; }

        [DataMember]
        public Dictionary<TimeoutMode, TimeSpan> RS232Timeouts { get; set; }

        /// <summary>
        /// Shared last level of every fallback chain.
        /// </summary>
        private static readonly IConnectionSettings DefaultSettings = new DefaultConnectionSettings();

        public TimeoutSettings MergedEthernetTimeouts => GetMergedTimeouts(settings => settings.EthernetTimeouts);

        public TimeoutSettings MergedRS232Timeouts => GetMergedTimeouts(settings => settings.RS232Timeouts);

        public TimeoutSettings MergedHidTimeouts => GetMergedTimeouts(settings => settings.HidTimeouts);

        private TimeoutSettings GetMergedTimeouts(
            Func<IConnectionSettings, IDictionary<TimeoutMode, TimeSpan>> timeoutsProvider)
        {
            // Distinct keeps ToDictionary from throwing if the value list repeats a mode. Merging
            // is per mode, so a connection dictionary that lacks one mode still takes that mode
            // from the global or default settings.
            return new TimeoutSettings(EnumUtils.GetValues<TimeoutMode>().Distinct().ToDictionary(mode => mode,
                mode => GetValue(settings => GetValueOrNull(mode, settings))));

            TimeSpan? GetValueOrNull(TimeoutMode mode, IConnectionSettings settings)
            {
                var timeouts = timeoutsProvider(settings);
                // A missing dictionary and a missing key both count as unset; a mode unset at all
                // three levels ends up as TimeSpan.Zero through GetValue.
                return (timeouts != null && timeouts.ContainsKey(mode)) ? timeouts[mode] : (TimeSpan?)null;
            }
        }

        public bool IsCollectingDisabled { get; set; }

        public GlobalConnectionSettings GlobalSettings { get; set; }

        public T GetValue<T>(Func<IConnectionSettings, T?> getter) where T : struct
        {
            // Example: if this object and GlobalSettings both return null and the defaults give
            // 500 ms, the result is 500 ms; if all three are null, the result is default(T).
            return getter(this) ?? (GlobalSettings != null ? getter(GlobalSettings) : null) ?? getter(DefaultSettings) ?? default;
        }

        public ConnectionSettings Clone()
        {
            var connectionSettings = new ConnectionSettings();
            var connectionSettingsType = typeof(ConnectionSettings);
            // Only properties declared on IConnectionSettings are copied, and each is looked up by
            // name on ConnectionSettings.
            var properties = typeof(IConnectionSettings).GetProperties();
            foreach (var property in properties)
            {
                // Same fallback order as GetValue; reference values such as the timeout
                // dictionaries are assigned, not duplicated.
                var value = property.GetValue(this, null) ?? (GlobalSettings != null ? property.GetValue(GlobalSettings, null) : null) ?? property.GetValue(DefaultSettings, null);
                connectionSettingsType.GetProperty(property.Name).SetValue(connectionSettings, value, null);
            }

            return connectionSettings;
        }
    }


}
