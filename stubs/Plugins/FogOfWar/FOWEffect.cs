// Stand-in for the fog-of-war camera effect (FOWEffect): keeps its colours; draws nothing.
using UnityEngine;

public class FOWEffect : MonoBehaviour
{
    public Color unexploredColor = new Color(0.05f, 0.05f, 0.05f, 1f);
    public Color exploredColor = new Color(0.2f, 0.2f, 0.2f, 1f);
}
