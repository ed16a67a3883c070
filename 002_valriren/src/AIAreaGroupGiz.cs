/*
 * Debug marker for one area group: a wire sphere of the given radius around position in the scene
 * view, and count drawn as a label at that point.
 */
using UnityEngine;

public class AIAreaGroupGiz : MonoBehaviour
{
    public float radius = 0;
    public Vector3 position;
    public int count = 0;
    protected Camera m_camera = null;

    private void Start()
    {
        m_camera = GameObject.Find("tk2dCamera").GetComponent<Camera>();
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(position, radius);
    }

    private void OnGUI()
    {
        Vector3 screenPos = m_camera.WorldToScreenPoint(position);
        // Screen y grows upward while GUI y grows downward, so y is flipped against the screen
        // height.
        GUI.Label(new Rect(screenPos.x, Screen.height - screenPos.y, 200, 20), count.ToString());
    }
}
