// Stand-in for TNet.ObsInt: an int kept obscured in memory (XORed with a key of its own) against memory scanners.
using System.Threading;

namespace TNet
{
    public struct ObsInt
    {
        private static int s_LastKey = 0x5A3C96E1;

        private readonly int m_Key;
        private readonly int m_Obscured;

        public ObsInt(int value)
        {
            m_Key = Interlocked.Add(ref s_LastKey, 0x2F6B8E37);
            m_Obscured = value ^ m_Key;
        }

        public static explicit operator int(ObsInt value)
        {
            return value.m_Obscured ^ value.m_Key;
        }

        public static explicit operator ObsInt(int value)
        {
            return new ObsInt(value);
        }

        public override string ToString()
        {
            return ((int)this).ToString();
        }
    }
}
