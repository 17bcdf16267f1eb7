// Stand-in for Unity's UnityEngine.LayerMask: layer names to indices (built-in layers, then any other name from 8 upward).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };
        static int next = 8;

        int mask;

        public int value { get => mask; set => mask = value; }

        public static implicit operator int(LayerMask m) => m.mask;

        public static int NameToLayer(string layerName)
        {
            lock (layers)
            {
                if (string.IsNullOrEmpty(layerName)) return -1;
                if (!layers.TryGetValue(layerName, out var i))
                {
                    if (next >= 32) return -1;
                    // Unity gives -1 for a name not set up among the project's layers; this stub
                    // registers it instead.
                    layers[layerName] = i = next++;
                }
                return i;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (layers)
                foreach (var kv in layers) if (kv.Value == layer) return kv.Key;
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            var m = 0;
            foreach (var n in layerNames) { var i = NameToLayer(n); if (i >= 0) m |= 1 << i; }
            return m;
        }
    }
}
