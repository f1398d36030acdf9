using UnityEngine;
using System;
using System.Collections.Generic;
using FlurryAnalytics;

namespace Alpha.Bindings
{
	// Native extension providing access to Flurry
	public static class Flurry
	{
		// Use this property for debugging/testing purpose
		public static bool Enabled {
			get {
				if (!_inited) {
					Debug.Log("Before using Flurry you should call Init with application Id");
				}
				// Both flags must be true; without Init this is false and a log line is written on
				// each read.
				return _enabled && _inited;
			}
			set { _enabled = value; }
		}

		// This method initializes Flurry if it is not inited yet.
		public static void Init(string appId)
		{
			// A second Init is ignored, so the first appId wins.
			if (_inited) {
				return;
			}

			_inited = true;
			FlurryAgent.StartSession(appId);
		}
		#region private
		enum EventType
		{
			Instant,
			BeginTimed,
			EndTimed,
		}

		static bool _inited = false;
		static bool _enabled = true;

		/// <summary>
		/// Every public LogEvent, BeginTimedEvent and EndTimedEvent overload lands here; data holds
		/// key, value pairs.
		/// </summary>
		static void LogEvent(string eventId, EventType eventType, params string[] data)
		{
			if (!Enabled) {
				return;
			}
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			for (int i = 0; data != null && i + 1 < data.Length; i += 2) {
				parameters[data[i]] = data[i + 1];
			}
			if (eventType == EventType.EndTimed) {
				FlurryAgent.EndTimedEvent(eventId, parameters);
			}
			else {
				FlurryAgent.LogEvent(eventId, parameters, eventType == EventType.BeginTimed);
			}
		}

		#endregion
		#region public

		/// Logs an instant event without any parameters
		/// <param name="eventId">Event name</param>
		public static void LogEvent(string eventId)
		{
			// Passes null rather than an empty array, so the private overload must accept a null
			// data.
			LogEvent(eventId, EventType.Instant, null);
		}

		/// Logs an instant event with specified params
		/// <param name="eventId">Event name</param>
		/// <param name="data">Parameter dictionary</param>
		public static void LogEvent(string eventId, params string[] data)
		{
			LogEvent(eventId, EventType.Instant, data);
		}

		/// Log start of a lasting event
		/// <param name="eventId">Event name</param>
		public static void BeginTimedEvent(string eventId)
		{
			LogEvent(eventId, EventType.BeginTimed, null);
		}

		/// Log start of a lasting event with specified params
		/// <param name="eventId">Event name</param>
		/// <param name="data">Parameter dictionary</param>
		public static void BeginTimedEvent(string eventId, params string[] data)
		{
			LogEvent(eventId, EventType.BeginTimed, data);
		}

		/// Log end of a lasting event
		/// <param name="eventId">Event name</param>
		public static void EndTimedEvent(string eventId)
		{
			LogEvent(eventId, EventType.EndTimed, null);
		}

		/// Log end of a lasting event with specified params
		/// <param name="eventId">Event name</param>
		/// <param name="data">Parameter dictionary</param>
		public static void EndTimedEvent(string eventId, params string[] data)
		{
			LogEvent(eventId, EventType.EndTimed, data);
		}

		/// Log error with name
		/// <param name="errorName">Error name (Group)</param>
		public static void LogError(string errorName)
		{
			if (Enabled) {
				FlurryAgent.OnError(errorName, errorName);
			}
		}

		/// Log exception
		/// <param name="exception">Exception object</param>
		public static void LogError(Exception exception)
		{
			if (Enabled) {
				FlurryAgent.OnError(exception.GetType().Name, exception.Message);
			}
		}

		#endregion
	}
}
