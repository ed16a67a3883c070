/*
 * Drives a creep effect through the per-vertex alpha of this object's mesh. A coroutine moves
 * CreepScale linearly toward 0 or 1 over ChangeTimeSec, starting with a fade-in at Start. Update
 * writes CreepScale into every vertex alpha each frame. Changing hides the toggle button while a
 * change is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreepComponent : MonoBehaviour
{
    private Mesh m_Mesh;
    private Color[] colors;

    public float CreepScale = 1.0f; // 0:clean, 1:creeped
    public float ChangeTimeSec = 3.0f;

    private bool Changing = false;

    void Start()
    {
        m_Mesh = GetComponent<MeshFilter>().mesh;
        colors = new Color[m_Mesh.vertexCount];

        for(int i = 0; i < m_Mesh.vertexCount; ++i)
            colors[i] = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        m_Mesh.colors = colors;

        CreepScale = 0.0f;
        StartCoroutine(CoRoutineChange(1.0f, ChangeTimeSec));
    }


    void Update()
    {
        for (int i = 0; i < m_Mesh.vertexCount; ++i)
        {
            // Vertices farther than one unit from the mesh origin are dimmed: CreepScale 0.8 at
            // distance 2 gives min(0.8, 0.4) = 0.4. A vertex at the origin skips the division and
            // gets CreepScale.
            colors[i].a = (m_Mesh.vertices[i].magnitude != 0) ? Mathf.Min(CreepScale, CreepScale / m_Mesh.vertices[i].magnitude) : CreepScale;
        }
        m_Mesh.colors = colors;
    }

    IEnumerator CoRoutineChange(float TargetScale, float time)
    {
        if (Mathf.Abs(TargetScale - CreepScale) <= 0.001f)
            yield break;

        Changing = true;

        float change_speed = (TargetScale - CreepScale) / time;

        while (true)
        {
            float after = CreepScale + Time.deltaTime * change_speed;
            // A sign change in the distance to the target means this step would reach or pass it,
            // so the loop stops and the value is set to TargetScale exactly.
            if ((after - TargetScale) * (CreepScale - TargetScale) <= 0)
            {
                break;
            }
            CreepScale = after;
            yield return null;
        }
        CreepScale = TargetScale;

        Changing = false;
    }

    void OnGUI()
    {
        if (Changing)
            return;
        if (GUI.Button(new Rect(10, 10, 100, 30), "Change"))
        {
            float targetScale = (CreepScale < 0.5f) ? 1.0f : 0.0f;
            StartCoroutine(CoRoutineChange(targetScale, ChangeTimeSec));
        }
    }
}
