/*
 * Holds the experience thresholds per level loaded by the data manager. Validation accepts them
 * only when the array exists and never decreases starting from 0.
 */
using ZenneRex.DataManager;

namespace valriren
{
    /// <summary>
    /// For each of Exp member
    /// represents the exp from the level-1 .
    /// </summary>
    public class UserExpConfig : IDataValidate
    {
        public UserExpConfig()
        {
            Exp = null;
        }

        public int[] Exp { get; private set; }

        /// <summary>
        /// Null fails and an empty array passes. Because last starts at 0, any negative entry
        /// fails: {0,10,10,25} passes, while {5,3} and {-1} fail.
        /// </summary>
        public bool Validate()
        {
            if (Exp == null)
            {
                return false;
            }

            int i = 0;
            int last = 0;

            while (i < Exp.Length)
            {
                if (Exp[i] < last)
                {
                    return false;
                }

                last = Exp[i++];
            }

            return true;
        }
    }
}
