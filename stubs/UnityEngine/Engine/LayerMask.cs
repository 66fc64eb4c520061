// Stand-in for UnityEngine.LayerMask: layer names of the project's settings, as a fixed table.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "Counter", 8 },
            { "CounterBase", 9 },
            { "Furniture", 10 },
        };

        // -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
