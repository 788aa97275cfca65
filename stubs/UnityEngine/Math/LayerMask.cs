// Stand-in for Unity's LayerMask (UnityEngine): 32-bit layer bit mask, implicitly an int.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask result;
            result.m_Mask = intVal;
            return result;
        }

        // Layers have no names in this stand-in: every name is unknown.
        public static int NameToLayer(string layerName) { return -1; }

        public static string LayerToName(int layer) { return ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
