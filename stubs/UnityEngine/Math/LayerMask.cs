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

    }
}
