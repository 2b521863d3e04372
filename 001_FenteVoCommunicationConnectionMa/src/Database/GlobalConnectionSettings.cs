using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Communication.ConnectionManager.Settings;
using FenteVo.Communication.Core;
using FenteVo.Cooperation;

namespace FenteVo.Communication.ConnectionManager.Database
{
	/// <summary>
	/// Configuration of Communication Server and its connections to boards.
	/// </summary>
	public class GlobalConnectionSettings : IConnectionSettings
	{
		/// <summary>
		/// Realtime data reading version interval.
		/// </summary>
		public TimeSpan? KeepOpenInterval => GetTimeSpan(KeepOpenIntervalMs);
		/// <summary>
		/// Interval time is set in Miliseconds.
		/// </summary>
		public int? KeepOpenIntervalMs { get; set; }

		/// <summary>
		/// Null when the millisecond value is unset, so callers can tell "not configured" apart
		/// from a zero interval.
		/// </summary>
		public TimeSpan? ConfigurationAndStatesRefreshInterval => GetTimeSpan(ConfigurationAndStatesRefreshIntervalInMs);
		/// <summary>
		/// Interval time is set in Miliseconds.
		/// </summary>
		public int? ConfigurationAndStatesRefreshIntervalInMs { get; set; }

		/// <summary>
		/// The three value groups each have their own refresh interval; a null in one leaves that
		/// group unconfigured without touching the others.
		/// </summary>
		public TimeSpan? ValuesIRefreshInterval => GetTimeSpan(ValuesIRefreshIntervalInMs);
		public double? ValuesIRefreshIntervalInMs { get; set; }
		public TimeSpan? ValuesIIRefreshInterval => GetTimeSpan(ValuesIIRefreshIntervalInMs);
		public double? ValuesIIRefreshIntervalInMs { get; set; }
		public TimeSpan? ValuesIIIRefreshInterval => GetTimeSpan(ValuesIIIRefreshIntervalInMs);
		public double? ValuesIIIRefreshIntervalInMs { get; set; }

		/// <summary>
		///  Refresh interval read from switchboard device
		/// </summary>
		public TimeSpan? VisibilityRefreshInterval => GetTimeSpan(VisibilityRefreshIntervalInMs);
		/// <summary>
		/// Stored as double, so fractional milliseconds carry through to the TimeSpan, e.g. 2.5
		/// gives 2.5 ms.
		/// </summary>
		public double? VisibilityRefreshIntervalInMs { get; set; }

		/// <summary>
		/// <c>true</c> or <c>null</c> to enable full-scale buffering strategy.
		/// <c>false</c> to disable full-scale buffering strategy.
		/// </summary>
		public bool? IsValuesBuffered { get; set; }
		/// <summary>
		/// <c>true</c> or <c>null</c> to enable full-scale buffering strategy.
		/// <c>false</c> to disable full-scale buffering strategy.
		/// </summary>
		public bool? IsValuesOTBuffered { get; set; }

		/// <summary>
		/// <c>true</c> or <c>null</c> to enable full-scale buffering strategy. 
		/// <c>false</c> to disable full-scale buffering strategy. 
		/// </summary>
		public bool? IsParametersBuffered { get; set; }

		/// <summary>
		/// <c>true</c> or <c>null</c> to enable full-scale buffering strategy. 
		/// <c>false</c> to disable full-scale buffering strategy. 
		/// </summary>
		public bool? IsConfigurationEnabled { get; set; }

		/// <summary>
		/// <c>true</c> or <c>null</c> to enable full-scale buffering strategy. 
		/// <c>false</c> to disable full-scale buffering strategy. 
		/// </summary>
		public bool? IsHistoryEnabled { get; set; }

		/// <summary>
		/// if <c>true</c> or null is set, callbacks are called also with time update.
		/// if <c>false</c> is set, callbacks are not called with every time update, only when other values also changed.
		/// </summary>
		public bool? IsTimeUpdateIncludedInCallbacks { get; set; }

		/// <summary>
		/// Null when UserManagementRefreshIntervalInMs is unset; zero yields TimeSpan.Zero, not
		/// null.
		/// </summary>
		public TimeSpan? UserManagementRefreshInterval => GetTimeSpan(UserManagementRefreshIntervalInMs);
		/// <summary>
		/// Interval is set in Miliseconds.
		/// </summary>
		public double? UserManagementRefreshIntervalInMs { get; set; }

		/// <summary>
		/// Ethernet timeouts for operations.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Dictionary<TimeoutMode, TimeSpan> EthernetTimeouts => MergeTimeouts(
			standardTimeoutInMs: EthernetStandardTimeoutInMs,
			programmingTimeoutInMs: EthernetProgrammingTimeoutInMs,
			autoDetectTimeoutInMs: EthernetAutoDetectTimeoutInMs);
		/// <summary>
		/// Ethernet standard timeout in milliseconds.
		/// </summary>
		public int? EthernetStandardTimeoutInMs { get; set; }
		/// <summary>
		/// Ethernet programming timeout in milliseconds.
		/// </summary>
		public int? EthernetProgrammingTimeoutInMs { get; set; }
		/// <summary>
		/// Ethernet autodetect timeout in milliseconds.
		/// </summary>
		public int? EthernetAutoDetectTimeoutInMs { get; set; }

		/// <summary>
		/// HID timeouts for operations.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Dictionary<TimeoutMode, TimeSpan> HidTimeouts => MergeTimeouts(
			standardTimeoutInMs: HidStandardTimeoutInMs,
			programmingTimeoutInMs: HidProgrammingTimeoutInMs, 
			autoDetectTimeoutInMs: HidAutoDetectTimeoutInMs);
		/// <summary>
		/// HID standard timeout in milliseconds.
		/// </summary>
		public int? HidStandardTimeoutInMs { get; set; }
		/// <summary>
		/// HID programming timeout in milliseconds.
		/// </summary>
		public int? HidProgrammingTimeoutInMs { get; set; }
		/// <summary>
		/// HID autodetect timeout in milliseconds.
		/// </summary>
		public int? HidAutoDetectTimeoutInMs { get; set; }

		/// <summary>
		/// RS-232 timeouts for operations.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Dictionary<TimeoutMode, TimeSpan> RS232Timeouts => MergeTimeouts(
			standardTimeoutInMs: RS232StandardTimeoutInMs,
			programmingTimeoutInMs: RS232ProgrammingTimeoutInMs, 
			autoDetectTimeoutInMs: RS232AutoDetectTimeoutInMs);
		/// <summary>
		/// RS-232 standard timeout in milliseconds.
		/// </summary>
		public int? RS232StandardTimeoutInMs { get; set; }
		/// <summary>
		/// RS-232 programming timeout in milliseconds.
		/// </summary>
		public int? RS232ProgrammingTimeoutInMs { get; set; }
		/// <summary>
		/// RS-232 autodetect timeout in milliseconds.
		/// </summary>
		public int? RS232AutoDetectTimeoutInMs { get; set; }

		/// <summary>
		/// Builds a dictionary holding only the modes that have a configured timeout, so a missing
		/// key means "not configured" rather than a zero timeout. For example, standard 5000 and
		/// programming null give one entry, Standard = 5 s.
		/// </summary>
		private static Dictionary<TimeoutMode, TimeSpan> MergeTimeouts(int? standardTimeoutInMs, int? programmingTimeoutInMs, int? autoDetectTimeoutInMs)
		{
			// The int? values widen to double? when passed to GetTimeSpan. The .Value after it
			// cannot fail, because null entries were already filtered out.
			return new Dictionary<TimeoutMode, int?>
			{
				{ TimeoutMode.Standard, standardTimeoutInMs },
				{ TimeoutMode.Programming, programmingTimeoutInMs },
				{ TimeoutMode.AutoDetect, autoDetectTimeoutInMs }
			}
			.WhereValues(timeout => timeout.HasValue)
			.ToDictionary(pair => pair.Key, pair => GetTimeSpan(pair.Value).Value);
		}

		/// <summary>
		/// Accepts double? so that both the int? and double? millisecond properties can share one
		/// conversion.
		/// </summary>
		private static TimeSpan? GetTimeSpan(double? milliseconds)
		{
			if (!milliseconds.HasValue)
				return null;
			return TimeSpan.FromMilliseconds(milliseconds.Value);
		}
	}
}
