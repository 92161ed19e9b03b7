// Stand-in for the Unity Analytics heatmap plug-in (UnityAnalyticsHeatmap.HeatmapEvent):
// each event is written to the log with the object's position.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityAnalyticsHeatmap
{
    public static class HeatmapEvent
    {
        public static void Send(string eventName, Transform trv, float time, Dictionary<string, object> options = null)
        {
            Vector3 p = trv != null ? trv.position : Vector3.zero;
            string data = options == null ? "" : " {" + string.Join(", ", options.Select(kv => kv.Key + ": " + kv.Value)) + "}";
            Debug.Log("Heatmap: " + eventName + " at (" + p.x + ", " + p.y + ", " + p.z + ") t=" + time + data);
        }
    }
}
