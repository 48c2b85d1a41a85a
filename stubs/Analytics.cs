// Stand-in for Unity Analytics (UnityEngine.Analytics): no collection service; CustomEvent logs the
// event's name and the values it is given.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string values = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("Analytics: " + customEventName + " {" + values + "}");
        }
    }
}
