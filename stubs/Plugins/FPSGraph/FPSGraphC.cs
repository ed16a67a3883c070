// Stand-in for the FPS Graph plug-in's FPSGraphC: draws no graph; showPerformance only marks the breakdown as shown.
using UnityEngine;

public class FPSGraphC : MonoBehaviour
{
    bool mShowPerformance = false;

    /// <summary>
    /// Switches the graph to its performance breakdown.
    /// </summary>
    public void showPerformance()
    {
        mShowPerformance = true;
    }
}
