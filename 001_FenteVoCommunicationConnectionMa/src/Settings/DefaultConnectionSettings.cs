/*
 * Fixed fallback values at the end of ConnectionSettings' lookup chain: intervals from 500 ms to
 * 60 s, all six feature flags on, and timeout tables taken from each connection type's own
 * defaults.
 */
using System;
using System.Collections.Generic;
using FenteVo.Communication.Core;

namespace FenteVo.Communication.ConnectionManager.Settings
{
    public class DefaultConnectionSettings : IConnectionSettings
    {
        /// <summary>
        /// Every scalar property returns a non-null value, so lookups through
        /// ConnectionSettings.GetValue settle here at the latest.
        /// </summary>
        public TimeSpan? KeepOpenInterval => TimeSpan.FromSeconds(30);
        public TimeSpan? ConfigurationAndStatesRefreshInterval => TimeSpan.FromMilliseconds(500);
        public TimeSpan? ValuesIRefreshInterval => TimeSpan.FromMilliseconds(500);
        public TimeSpan? ValuesIIRefreshInterval => TimeSpan.FromSeconds(1);
        public TimeSpan? ValuesIIIRefreshInterval => TimeSpan.FromSeconds(4);
        public TimeSpan? VisibilityRefreshInterval => TimeSpan.FromSeconds(10);

        public bool? IsValuesBuffered => true;

        public bool? IsValuesOTBuffered => true;

        public bool? IsParametersBuffered => true;

        public bool? IsConfigurationEnabled => true;

        public bool? IsHistoryEnabled => true;

        public bool? IsTimeUpdateIncludedInCallbacks => true;

        public TimeSpan? UserManagementRefreshInterval => TimeSpan.FromSeconds(60);

        /// <summary>
        /// Returns whatever DefaultTimeouts.Values holds; a mode missing from it stays unset when
        /// the timeouts are merged.
        /// </summary>
        public Dictionary<TimeoutMode, TimeSpan> EthernetTimeouts => EthernetConnection.DefaultTimeouts.Values;

        public Dictionary<TimeoutMode, TimeSpan> HidTimeouts => HidConnection.DefaultTimeouts.Values;

        public Dictionary<TimeoutMode, TimeSpan> RS232Timeouts => RS232Connection.DefaultTimeouts.Values;
    }
}
