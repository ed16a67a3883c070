using Xunit;

namespace valriren.Tests
{
    /// <summary>
    /// The lock-step rules that PvP rests on, through the files' own code: the logical clock PvpTime and the
    /// shared random sequence PseudoRandom.
    /// </summary>
    [Collection("Engine")]
    public class PvpClockTests
    {
        /// <summary>
        /// Game time moves only with logical frames, one fixed step of 1/LogicalFrameRate each, whatever the time
        /// scale, so every peer that plays the same frames reads the same time.
        /// </summary>
        [Fact]
        public void PvpTime_AdvancesOneFixedStepPerLogicalFrame()
        {
            PvpTime.ResetTime();
            PvpTime.timeScale = 0.5f;
            float expected = 0f;
            for (int i = 0; i < 90; i++)
            {
                PvpTime.UpdateTime();
                expected += 1.0f / PvpEngine.LogicalFrameRate;
            }
            PvpTime.timeScale = 1f;

            Assert.Equal(90, PvpTime.frameCount);
            Assert.Equal(1.0f / PvpEngine.LogicalFrameRate, PvpTime.deltaTime);
            Assert.Equal(expected, PvpTime.time);
            Assert.Equal(3f, PvpTime.time, 3);
        }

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
