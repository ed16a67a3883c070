// Stand-in for the fog-of-war camera effect (FOWEffect): keeps its colour; draws nothing.
using UnityEngine;

public class FOWEffect : MonoBehaviour
{
    public Color exploredColor = new Color(0.2f, 0.2f, 0.2f, 1f);
}
