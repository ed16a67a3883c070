/*
 * Carries one public integer id, which the constructor sets and callers may reassign.
 */
using UnityEngine;

namespace valriren
{
    public class LevelInfo
    {
        public int id;

        public LevelInfo(int id)
        {
            this.id = id;
        }
    }
}
