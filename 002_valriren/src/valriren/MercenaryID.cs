/*
 * Mercenary IDs, where None is 0 and the three mercenaries take 401 to 403.
 */
using valriren;
using UnityEngine;

namespace valriren
{
    public enum MercenaryID
    {
        None=0,
        Mercenary_Divergent = 401,
        Mercenary_Normandy = 402, 
        Mercenary_Juggernaut = 403,
    }
} // namespace valriren
