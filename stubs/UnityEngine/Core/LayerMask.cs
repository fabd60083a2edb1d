// Stand-in for UnityEngine.LayerMask: a bit mask of layers; layer names come from the start
// (UnityEngine.StandIn.Layers.SetName), Unity's built-in names by default.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct LayerMask
    {
        private int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            return Layers.NameToLayer(layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string n in layerNames)
            {
                int layer = Layers.NameToLayer(n);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }
    }
}

namespace UnityEngine.StandIn
{
    public static class Layers
    {
        private static readonly string[] names = new string[32];

        static Layers()
        {
            Reset();
        }

        // Gives a layer (0..31) the name the game asks for through LayerMask.NameToLayer/GetMask.
        public static void SetName(int layer, string name)
        {
            names[layer] = name;
        }

        internal static int NameToLayer(string name)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == name)
                {
                    return i;
                }
            }
            return -1;
        }

        // Layer names are project settings: they stay across worlds.
        private static void Reset()
        {
            System.Array.Clear(names, 0, names.Length);
            // Only Unity's built-in layer names are set here (0, 1, 2, 4 and 5); other layers stay
            // unnamed until SetName is called, where Unity reads every layer name from the
            // project's layer settings.
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }
    }
}
