// Stand-in for Flurry's native analytics SDK: an analytics service, not rebuilt. Each call is
// written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace FlurryAnalytics
{
    public static class FlurryAgent
    {
        public static void StartSession(string apiKey)
        {
            Debug.Log(string.Format("Flurry: session started for {0}", apiKey));
        }

        public static void LogEvent(string eventId, IDictionary<string, string> parameters, bool timed)
        {
            Write(timed ? "timed event begins" : "event", eventId, parameters);
        }

        public static void EndTimedEvent(string eventId, IDictionary<string, string> parameters)
        {
            Write("timed event ends", eventId, parameters);
        }

        public static void OnError(string errorId, string message)
        {
            Debug.Log(string.Format("Flurry: error {0}: {1}", errorId, message));
        }

        private static void Write(string kind, string eventId, IDictionary<string, string> parameters)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                pairs.Add(string.Format("{0} = {1}", pair.Key, pair.Value));
            }
            Debug.Log(string.Format("Flurry: {0} {1} {{{2}}}", kind, eventId, string.Join(", ", pairs)));
        }
    }
}
