/*
 * Holds a level name that starts empty and returns it; the update override does nothing.
 */
using UnityEngine;
using Pathfinding;

[ExecuteInEditMode]
public class NavMeshRenderer : PvpBehaviour {
    private string lastLevel = string.Empty;

    public NavMeshRenderer() {
    }

    public string SomeFunction() {
        return lastLevel;
    }

    protected override void RealUpdate() {
    }
}
