using Xunit;

namespace valriren.Tests
{
    /// <summary>
    /// The lock-step rules that PvP rests on, through the brought-in files' own code. PvpTime is not in the
    /// build yet (it needs PvpEngine), so only PseudoRandom is tested here.
    /// </summary>
    public class PvpClockTests
    {
        /// <summary>
        /// Both peers of a lock-step battle set the same seed and must then draw the same numbers.
        /// </summary>
        [Fact]
        public void PseudoRandom_SameSeed_GivesSameSequence()
        {
            PseudoRandom.seed = 20161214;
            int[] first = new int[8];
            for (int i = 0; i < first.Length; i++)
            {
                first[i] = PseudoRandom.Range(0, 100);
            }

            PseudoRandom.seed = 20161214;
            for (int i = 0; i < first.Length; i++)
            {
                Assert.Equal(first[i], PseudoRandom.Range(0, 100));
                Assert.InRange(first[i], 0, 99);
            }
        }
    }
}
