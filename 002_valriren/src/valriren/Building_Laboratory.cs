/*
 * Declares a building type that adds nothing to Building.
 */
using UnityEngine;

namespace valriren
{
    public class Building_Laboratory : Building
    {
    }
}
