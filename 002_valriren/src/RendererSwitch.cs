/*
 * Collects every Renderer in the scene at Start and shows a "Switch" button that toggles each one
 * on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class RendererSwitch : MonoBehaviour
{
    List<Renderer> renderers;

    void Start()
    {
        // Places the button 120 pixels above the screen bottom, replacing the field's initial
        // rect.
        rect = new Rect(10, Screen.height - 120, 100, 100);

        renderers = new List<Renderer>();

        foreach (Renderer r in GameObject.FindObjectsOfType(typeof(Renderer)))
        {
            if (r != null)
            {
                renderers.Add(r);
            }
        }
    }

    void Update()
    {
        System.Threading.Thread.Sleep(14);
    }

    Rect rect = new Rect(10, 20, 100, 100);
    void OnGUI()
    {
        if (GUI.Button(rect, "Switch"))
        {
            foreach (Renderer r in renderers)
            {
                if (r != null)
                    r.enabled = !r.enabled;
            }
        }
    }
}
