// Stand-in for the fog-of-war revealer (FOWRevealer): an enabled revealer uncovers an ellipse of its range around its position.
using System.Collections.Generic;
using UnityEngine;

public class FOWRevealer : MonoBehaviour
{
    private static List<FOWRevealer> s_revealers = new List<FOWRevealer>();

    /// <summary>Half-widths of the revealed ellipse: x across, y up.</summary>
    public Vector2 range;

    /// <summary>The revealers that are enabled now.</summary>
    public static List<FOWRevealer> revealers
    {
        get { return s_revealers; }
    }

    private void OnEnable()
    {
        s_revealers.Add(this);
    }

    private void OnDisable()
    {
        s_revealers.Remove(this);
    }

    public bool Reveals(Vector3 pos)
    {
        if (range.x <= 0f || range.y <= 0f)
        {
            return false;
        }
        Vector3 center = transform.position;
        float dx = (pos.x - center.x) / range.x;
        float dy = (pos.y - center.y) / range.y;
        return dx * dx + dy * dy <= 1f;
    }
}
