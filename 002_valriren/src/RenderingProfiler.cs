/*
 * Estimates how much frame time each group of renderers costs. Pressing the button groups enabled
 * renderers on active objects by name with digits masked, pauses time and disables other scripts.
 * For each group it samples frame time, hides the group, samples again and records the difference.
 * At the end every collected renderer and every script it switched off is re-enabled, and the
 * results are listed largest first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RenderingProfiler : PvpSyncBehaviour
{
    Rect rectMainBtn = new Rect(10, 20, 100, 100);

    private void CollectRenderers()
    {
        dictRenderer = new Dictionary<string, List<Renderer>>();
        foreach (Renderer r in GameObject.FindObjectsOfType(typeof(Renderer)))
        {
            if (r.enabled && r.gameObject.activeSelf)
            {
                string name = r.gameObject.name;
                // Digits become 'x', so "Tree01" and "Tree12" both map to "Treexx" and share a
                // group.
                name = name.Replace('0', 'x');
                name = name.Replace('1', 'x');
                name = name.Replace('2', 'x');
                name = name.Replace('3', 'x');
                name = name.Replace('4', 'x');
                name = name.Replace('5', 'x');
                name = name.Replace('6', 'x');
                name = name.Replace('7', 'x');
                name = name.Replace('8', 'x');
                name = name.Replace('9', 'x');
                if (!dictRenderer.ContainsKey(name))
                {
                    dictRenderer.Add(name, new List<Renderer>());
                }
                dictRenderer[name].Add(r);
            }
        }
    }

    const int SAMPLE_COUNT = 25;
    float[] samples = new float[SAMPLE_COUNT];
    float SampledFrameTime = 0;
    /// <summary>
    /// Takes a trimmed mean: 25 samples are sorted, the 2 lowest and 2 highest are dropped, and the
    /// remaining 21 are averaged.
    /// </summary>
    private IEnumerator SampleFrameTime()
    {
        for (int i = 0; i < SAMPLE_COUNT; i++)
        {
            // The unscaled delta is used because Profile sets the time scale to 0.
            samples[i] = PvpTime.unscaledDeltaTime;
            yield return null;
        }
        System.Array.Sort(samples);
        int half_cut = 2;
        float sum = 0;
        for (int i = half_cut; i < SAMPLE_COUNT - half_cut; i++)
        {
            sum += samples[i];
        }
        SampledFrameTime = sum / (SAMPLE_COUNT - half_cut * 2);
    }

    private Dictionary<string, List<Renderer>> dictRenderer;
    private bool isProfiling = false;
    private float progress = 0;
    private struct RendererGroupCost
    {
        public string name;
        public float cost;
    };
    private class CostComparer : IComparer<RendererGroupCost>
    {
        /// <summary>
        /// Sorts in descending order of cost.
        /// </summary>
        public int Compare(RendererGroupCost x, RendererGroupCost y)
        {
            if (x.cost < y.cost) return 1;
            if (x.cost > y.cost) return -1;
            return 0;
        }
    }
    private List<RendererGroupCost> costs;
    private IEnumerator Profile()
    {
        isProfiling = true;
        float prevTimeScale = PvpTime.timeScale;
        PvpTime.timeScale = 0;
        List<MonoBehaviour> disabledScripts = new List<MonoBehaviour>();
        foreach (MonoBehaviour mb in GameObject.FindObjectsOfType<MonoBehaviour>())
        {
            if (mb != null && !(mb is RenderingProfiler))
            {
                // Only scripts that were enabled are recorded, so restoring them does not switch
                // on scripts that started off.
                if (mb.enabled) disabledScripts.Add(mb);
                mb.enabled = false;
            }
        }
        costs = new List<RendererGroupCost>();
        foreach (var kvp in dictRenderer)
        {
            yield return StartCoroutine(SampleFrameTime());
            float FrameTimeBefore = SampledFrameTime;
            // A group stays hidden while later groups are measured, so each measurement is taken
            // with the earlier groups already off.
            foreach (var r in kvp.Value)
            {
                if (r != null)
                {
                    r.enabled = false;
                }
            }
            // Unity resumes a coroutine on the next frame for such a value, so this waits one
            // frame.
            yield return 10;
            yield return StartCoroutine(SampleFrameTime());
            RendererGroupCost cost = new RendererGroupCost();
            cost.name = kvp.Key;
            // Positive when hiding the group lowered frame time; for example, 0.020 s before and
            // 0.017 s after gives 0.003.
            cost.cost = FrameTimeBefore - SampledFrameTime;
            costs.Add(cost);
            // Fraction of groups done; OnGUI shows it as a whole percent.
            progress = (float)costs.Count / dictRenderer.Count;
        }
        costs.Sort(new CostComparer());
        foreach (var kvp in dictRenderer)
        {
            foreach (var r in kvp.Value)
            {
                if (r != null) r.enabled = true;
            }
        }
        foreach (var mb in disabledScripts)
        {
            if (mb != null) mb.enabled = true;
        }
        PvpTime.timeScale = prevTimeScale;
        isProfiling = false;
    }

    void Start()
    {
        rectMainBtn.x = Screen.width / 4;
        rectMainBtn.width = Screen.width / 2;
        rectMainBtn.height = Screen.height / 24;
        // Keeps the profiler alive across scene loads.
        ObjectExtend.DontDestroyOnLoad(gameObject);
    }

    void OnGUI()
    {
        if (isProfiling)
        {
            // While profiling, the button only displays progress and clicks on it are ignored.
            GUI.Button(rectMainBtn, string.Format("Profiling: {0}%",(int)(progress * 100)));
        }
        else
        {
            if (GUI.Button(rectMainBtn, "Profile"))
            {
                CollectRenderers();
                StartCoroutine(Profile());
            }
            if (costs != null)
            {
                var rect = new Rect(rectMainBtn);
                foreach (RendererGroupCost cost in costs)
                {
                    rect.y += rect.height + 10;
                    // Shows cost in milliseconds with 0.5 added, for example 0.003 prints as 3.5.
                    GUI.Button(rect, string.Format("{0}   ({1})", cost.name, cost.cost * 1000 + 0.5f));
                }
            }
        }
    }
}
