using System;
using System.Collections.Generic;
using FenteVo.Communication.Core;

namespace FenteVo.Communication.ConnectionManager.Settings
{
	/// <summary>
	/// A connection settings for a particular connection type
	/// </summary>
	public interface IConnectionSettings
	{
		/// <summary>
		/// The duration of the connection session if values and parameters are not read
		/// </summary>
		TimeSpan? KeepOpenInterval { get; }

		/// <summary>
		/// Interval for reading of controller state
		/// and if buffered, values/parameters visibility in background
		/// </summary>
		TimeSpan? ConfigurationAndStatesRefreshInterval { get; }

		/// <summary>
		/// Maximum interval of reading of category I values
		/// </summary>
		TimeSpan? ValuesIRefreshInterval { get; }

		/// <summary>
		/// Maximum interval of reading of category II values
		/// </summary>
		TimeSpan? ValuesIIRefreshInterval { get; }

		/// <summary>
		/// Maximum interval of reading of category III values
		/// </summary>
		TimeSpan? ValuesIIIRefreshInterval { get; }

		/// <summary>
		/// Interval for reading of controller state
		/// and if buffered, values/parameters visibility in background
		/// </summary>
		TimeSpan? VisibilityRefreshInterval { get; }

		/// <summary>
		/// Value indicating whether values are buffered
		/// </summary>
		bool? IsValuesBuffered { get; }

		/// <summary>
		/// Value indicating whether values Other Tables are buffered
		/// </summary>
		bool? IsValuesOTBuffered { get; }

		/// <summary>
		/// Value indicating whether parameters are buffered
		/// </summary>
		bool? IsParametersBuffered { get; }

		/// <summary>
		/// Value indicating whether controller configuration downloading and caching is enabled
		/// </summary>
		bool? IsConfigurationEnabled { get; }

		/// <summary>
		/// Value indicating whether history downloading and caching is enabled
		/// </summary>
		bool? IsHistoryEnabled { get; }

		/// <summary>
		/// Value indicating whether time update is included
		/// in periodically called TimersTick
		/// </summary>
		bool? IsTimeUpdateIncludedInCallbacks { get; }

		/// <summary>
		/// Interval of Usermanager user list data downloading
		/// </summary>
		TimeSpan? UserManagementRefreshInterval { get; }

		/// <summary>
		/// Mapping between timeout mode and timeout in milliseconds
		/// for Ethernet connection
		/// </summary>
		Dictionary<TimeoutMode, TimeSpan> EthernetTimeouts { get; }

		/// <summary>
		/// Mapping between timeout mode and timeout in milliseconds
		/// for Hid connection
		/// </summary>
		Dictionary<TimeoutMode, TimeSpan> HidTimeouts { get; }

		/// <summary>
		/// Mapping between timeout mode and timeout in milliseconds
		/// for RS232 connection
		/// </summary>
		Dictionary<TimeoutMode, TimeSpan> RS232Timeouts { get; }
	}
}
