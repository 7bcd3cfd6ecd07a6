// Stand-in for the GameAnalytics SDK: events are logged and kept in a list.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2
    }

    public static class GameAnalytics
    {
        // Stand-in only: the name of every event sent.
        public static readonly List<string> Events = new List<string>();

        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialized");
        }

        public static void NewDesignEvent(string eventName)
        {
            // Events are only logged and listed here, while the GameAnalytics SDK sends them to
            // its servers.
            Events.Add(eventName);
            Debug.Log("GameAnalytics: design event " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Events.Add(eventName);
            Debug.Log("GameAnalytics: design event " + eventName + " = " + eventValue);
        }

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            string eventName = flowType + ":" + currency + ":" + itemType + ":" + itemId;
            Events.Add(eventName);
            Debug.Log("GameAnalytics: resource event " + eventName + " " + amount);
        }
    }
}
