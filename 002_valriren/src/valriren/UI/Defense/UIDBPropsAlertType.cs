/*
 * Alert kinds. CompleteBuild and CompleteUpgrade both equal EndProgress (0), so a switch cannot
 * list them as separate cases.
 */
using UnityEngine;

namespace valriren.UI.Defense
{
    public enum UIDBPropsAlertType
    { 
        EndProgress,
        DirectUpgrade,
        BusyToBuild,
        BusyToUpgrade,
        BuyResToBuild,
        BuyResToUpgrade,
        CompleteBuild = EndProgress,
        CompleteUpgrade = EndProgress,
    }
} // namespace valriren.UI.Defense
