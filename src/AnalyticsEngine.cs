using System.Collections.Generic;
using IO.Swagger.Model;

// Stand-in for the analytics service the app reports to: the events are recorded in memory, in
// order, in Events, and sent nowhere.

/// <summary>
/// Records the app's analytics events: controls touched, product events and custom events.
/// </summary>
public static class AnalyticsEngine
{
    public static readonly List<KeyValuePair<string, Dictionary<string, object>>> Events = new List<KeyValuePair<string, Dictionary<string, object>>>();

    public static void ControlTouchedEvent(string control, Dictionary<string, object> extra = null)
    {
        Dictionary<string, object> data = Merge(extra);
        data["control"] = control;
        CustomEvent("Control Touched", data);
    }

    /// <summary>
    /// An event about a product; isConversion marks the events that lead to a sale (order, share).
    /// </summary>
    public static void ProductEvent(string eventName, Product product, bool isConversion = false, Dictionary<string, object> extra = null)
    {
        Dictionary<string, object> data = Merge(extra);
        data["product_id"] = product.Id;
        data["product_name"] = product.FriendlyName;
        data["category"] = product.Category;
        data["brand"] = product.GetBrandFriendlyName();
        data["conversion"] = isConversion;
        CustomEvent(eventName, data);
    }

    public static void CustomEvent(string eventName, Dictionary<string, object> data)
    {
        Events.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, Merge(data)));
    }

    private static Dictionary<string, object> Merge(Dictionary<string, object> extra)
    {
        return extra != null ? new Dictionary<string, object>(extra) : new Dictionary<string, object>();
    }
}
